using Xunit;

// Mono's WinForms crashes when test classes run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
