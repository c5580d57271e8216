using Xunit;

// The program keeps process-wide state (statics, DependencyService, the database), as on a phone,
// so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
