// Log is static and sets itself up once: the tests run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
