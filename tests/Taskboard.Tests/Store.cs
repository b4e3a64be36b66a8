using System.IO.IsolatedStorage;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Taskboard.Tests
{
    /// <summary>
    /// The tests share MainModel's singleton and the application's isolated store; each starts
    /// from an empty store and no boards.
    /// </summary>
    public abstract class StoreTest
    {
        protected readonly MainModel model = MainModel.GetInstance();

        protected StoreTest()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                foreach (var name in store.GetFileNames("*"))
                {
                    store.DeleteFile(name);
                }
            }
            model.Boards.Clear();
        }
    }
}
