# Builds the program, its host stand-ins and its tests; `make test` runs the tests under Mono
# with the host environment of README.md, in the runner's own application domain (Mono can hang
# unloading a test domain while its timer thread is busy).
STUBS := $(CURDIR)/stubs/windows
# Debian's /etc/mono/config maps kernel32.dll to the runtime's own symbols, so that stand-in is
# preloaded; advapi32.dll and msi.dll are found as libadvapi32.so and libmsi.so on LD_LIBRARY_PATH.
HOST_ENV := MONO_IOMAP=all windir=$(STUBS) LD_LIBRARY_PATH=$(STUBS) LD_PRELOAD=$(STUBS)/libkernel32.so
XUNIT := $(HOME)/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
TESTS := tests/bin/Debug/net48/IcaConfiguration.Tests.dll

build: $(STUBS)/libkernel32.so $(STUBS)/libadvapi32.so $(STUBS)/libmsi.so
	dotnet build tests/IcaConfiguration.Tests.csproj

$(STUBS)/lib%.so: $(STUBS)/%.c
	cc -shared -fPIC -O2 -o $@ $<

test: build
	registry=$$(mktemp -d) && MONO_REGISTRY_PATH=$$registry $(HOST_ENV) timeout 900 mono $(XUNIT) $(TESTS) -parallel none -noshadow -appdomains denied; \
	status=$$?; rm -rf "$$registry"; exit $$status

.PHONY: build test
