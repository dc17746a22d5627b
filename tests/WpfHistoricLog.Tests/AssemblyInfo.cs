// The view model's staging list (DataLogs) is static, so tests that fill it must not run at once.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
