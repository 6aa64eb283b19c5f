# make test: builds the ESC_SDK stand-in and both parts, then runs the tests under Xvfb.
# make run:  builds, then starts 001_CSharp's window, printing to the stand-in printer, whose
#            bytes land in printed.bin.
# make example: builds and runs the library's example against the stand-in printer.
STUBS := $(CURDIR)/stubs
export LD_LIBRARY_PATH := $(STUBS)$(if $(LD_LIBRARY_PATH),:$(LD_LIBRARY_PATH))

# The tests reference both parts, so building them builds everything.
build:
	$(MAKE) -C stubs
	dotnet build tests/Tests.csproj

# nursery-canaries puts guard bytes after each new object, so a native read past an array shows.
test: build
	MONO_GC_DEBUG=nursery-canaries xvfb-run -a dotnet test tests/Tests.csproj --no-build

# Runs the command $(1) with ESC_SDK_USB naming the stand-in printer, which ends with it.
with_printer = stubs/printer printer.dev printed.bin & pid=$$!; trap "kill $$pid" EXIT; \
	while [ ! -e printer.dev ]; do sleep 0.1; done; \
	ESC_SDK_USB="$(CURDIR)/printer.dev" $(1)

run: build
	$(call with_printer,mono 001_CSharp/bin/Debug/net48/CSharp.exe)

example: build
	dotnet build 002_ESCVBDemoPrinter/example/Example.csproj
	$(call with_printer,mono 002_ESCVBDemoPrinter/example/bin/Debug/net48/Example.exe)

.PHONY: build test run example
