/*
 * Runs a list of delegates in order as one named, cancellable step. Text and IsActive live in a
 * concurrent property bag, and the bag's change notifications are re-raised as this object's
 * PropertyChanged. Start marks the action active, raises TaskCompleted after each delegate, and
 * clears the active state however the loop ends.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using Obrotro.Ica.Tools.PresentationModel;

namespace Obrotro.Ica.Tools.IcaConfiguration
{
    public class CommitAction : INotifyPropertyChanged
    {
        #region Internal data.
        //
        readonly ConcurrentPropertyBag _propertyBag;
        #endregion

        #region Constructors.
        //
        public CommitAction(string text, params Action[] tasks)
        {
            _propertyBag = new ConcurrentPropertyBag();
            // Without this forwarding, setting Text or IsActive would update the bag but raise no
            // PropertyChanged on this object.
            _propertyBag.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);

            Text = text;
            Tasks = tasks;
        }
        #endregion

        #region Events.
        //
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler TaskCompleted;
        #endregion

        #region Public interface.
        //
        public Action[] Tasks { get; private set; }

        public bool IsActive
        {
            get { return Get<bool>("IsActive"); }
            set { Set("IsActive", value); }
        }

        public string Text
        {
            get { return Get<string>("Text"); }
            set { Set("Text", value); }
        }

        /// <summary>
        /// This is a plain property, so setting it raises no PropertyChanged. Start never resets
        /// it, so once it is set, any later Start call runs no tasks.
        /// </summary>
        public bool CancelRequested { get; set; }

        public void Start()
        {
            IsActive = true;
            try
            {
                foreach (var task in Tasks)
                {
                    // The flag is checked only between tasks, so a running task is never
                    // interrupted. With three tasks and cancel set during the second, the second
                    // still finishes and reports, and the third is skipped.
                    if (CancelRequested)
                    {
                        break;
                    }
                    task();
                    // This runs only after a task returns normally; a throwing task gets no event
                    // and ends the loop.
                    OnTaskCompleted();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // The finally block resets IsActive after completion, cancellation or an exception
                // alike.
                IsActive = false;
            }
        }
        #endregion

        #region Property management.
        //
        bool Set<T>(string name, T value)
        {
            return _propertyBag.Set(name, value);
        }
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "There is no way to specify this with a type parameter, and leaving it up to the caller to cast makes handling value types problematic")]
        T Get<T>(string name)
        {
            return _propertyBag.Get<T>(name);
        }
        #endregion

        #region PropertyChanged callback.
        //
        void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local first means a handler removed on another thread
            // between the check and the call cannot cause a null invocation.
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        void OnTaskCompleted()
        {
            var taskCompleted = TaskCompleted;
            if (taskCompleted != null)
            {
               taskCompleted(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
