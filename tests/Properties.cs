using Xunit;

// The device tests wait on replies within the device's 500 ms timeout, so no other test competes
// with them for the processor.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
