using Xunit;

// One test at a time: tests of several areas use WinForms, fonts and native stand-ins, which Mono's libgdiplus and
// fontconfig do not take from parallel threads (the test host crashed in the parallel phase).
[assembly: CollectionBehavior(DisableTestParallelization = true)]
