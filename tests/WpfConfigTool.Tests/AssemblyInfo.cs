// The tests share one project database and the static FirePanel.CurrentPanel, so they must not run at once.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
