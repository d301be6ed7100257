using Xunit;

// The Unity stand-in is one engine per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
