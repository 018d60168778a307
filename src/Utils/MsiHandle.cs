/*
 * Owns one native installer handle, set by the Msi open methods and closed through Msi.CloseHandle
 * on dispose or finalization; a zero handle means there is nothing to close.
 */
namespace Obrotro.Ica.Tools.IcaConfiguration.Utils
{
    using System;

    public sealed class MsiHandle : IDisposable
    {
        private IntPtr _msiHandle = IntPtr.Zero;
 
        public MsiHandle(IntPtr handle)
        {
            _msiHandle = handle;
        }

        public MsiHandle()
        {
            _msiHandle = IntPtr.Zero;
        }

        ~MsiHandle()
        {
            Dispose();
        }

        public IntPtr Handle
        {
            get
            {
                return _msiHandle;
            }
            set
            {
                _msiHandle = value;
            }
        }

        /// <summary>
        /// Does nothing once the handle is zero, so repeated calls are harmless; the handle is
        /// zeroed even if the close fails.
        /// </summary>
        public void Dispose()
        {
            if (_msiHandle != IntPtr.Zero)
            {
                System.GC.SuppressFinalize(this);
                if (_msiHandle != IntPtr.Zero)
                {
                    Msi.CloseHandle(this);
                }
                _msiHandle = IntPtr.Zero;
            }
        }
    }
}
