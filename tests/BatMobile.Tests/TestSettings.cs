using Xunit;

// Xamarin.Forms keeps the application, its platform and DependencyService in statics: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
