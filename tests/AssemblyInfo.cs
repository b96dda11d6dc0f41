using Xunit;

// The engine stand-in is one world per process: the games under test run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
