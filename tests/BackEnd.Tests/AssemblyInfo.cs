using Xunit;

// Several tests change process-wide state (console, current directory): they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
