# make: builds the native stand-ins, the library, the program and the tests.
# make test: also runs the tests; make run: starts the program.
NUGET_PACKAGES ?= $(HOME)/.nuget/packages
RUNNER = $(NUGET_PACKAGES)/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
NATIVE = stubs/lib/libPT50030dll.so stubs/lib/libspdll.so

all: $(NATIVE)
	dotnet build tests/Tests.csproj

stubs/lib/lib%.so: stubs/%.c
	mkdir -p stubs/lib
	gcc -Wall -O2 -shared -fPIC -o $@ $< -lm

test: all
	xvfb-run -a mono $(RUNNER) tests/bin/Debug/net48/Tests.dll -noshadow

run: all
	mono Gallavio/bin/Debug/net48/Gallavio.exe

.PHONY: all test run
