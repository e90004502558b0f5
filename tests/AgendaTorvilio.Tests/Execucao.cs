using Xunit;

// O app guarda estado estático (Application.Current, laço principal): um teste por vez.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
