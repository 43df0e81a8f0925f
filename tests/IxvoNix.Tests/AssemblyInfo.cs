using Xunit;

// The tests share one phone (settings, files under HOME, the device runtime): run them one by one.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
