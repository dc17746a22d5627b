// FirePanel.CurrentPanel and the application's configuration are shared by the whole process, so
// the tests must not run at once.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
