using Xunit;

// The stand-in engine keeps its scene, time and tweens in static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
