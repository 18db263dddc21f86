using Xunit;

// The program keeps its settings, language and caches in static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
