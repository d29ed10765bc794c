// Stand-in for the Xbox storage device (XNA's Microsoft.Xna.Framework.Storage), which MonoGame
// does not have. The one device is a folder: the one the NORROFEN_STORAGE setting names, or by
// default NorroFen under the user's local application data. A container is a folder inside it.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        private readonly string path;

        private StorageDevice(string path)
        {
            this.path = path;
        }

        public bool IsConnected
        {
            get { return Directory.Exists(path); }
        }

        /// <summary>
        /// There is one device and no selector to show, so it is selected at once.
        /// </summary>
        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            string folder = Environment.GetEnvironmentVariable("NORROFEN_STORAGE");
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NorroFen");
            }
            Directory.CreateDirectory(folder);
            return Completed(new StorageDevice(folder), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string folder = Path.Combine(path, displayName);
            Directory.CreateDirectory(folder);
            return Completed(new StorageContainer(folder), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return ((Task<StorageContainer>)result).Result;
        }

        /// <summary>
        /// A finished task is the IAsyncResult: its wait handle is signalled and it holds the
        /// result for the End call.
        /// </summary>
        private static IAsyncResult Completed<T>(T result, AsyncCallback callback, object state)
        {
            TaskCompletionSource<T> done = new TaskCompletionSource<T>(state);
            done.SetResult(result);
            if (callback != null) callback(done.Task);
            return done.Task;
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        private readonly string path;

        internal StorageContainer(string path)
        {
            this.path = path;
        }

        public Stream OpenFile(string file, FileMode fileMode)
        {
            return new FileStream(Path.Combine(path, file), fileMode);
        }

        /// <summary>
        /// The files are closed by their users, so nothing is left to commit.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
