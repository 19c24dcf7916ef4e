using Xunit;

// The tests share the registry, the library's static state and files on disk.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
