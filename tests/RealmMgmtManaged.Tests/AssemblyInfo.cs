using Xunit;

// The component keeps its state in statics, the environment (QBHOST_FILE) and one host file: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
