// WORKING REPLACEMENT for XNA 3.1's Microsoft.Xna.Framework.Storage (StorageDevice and
// StorageContainer), which no package serves, in the XNA 3.1 shape the game calls. A container is
// a real folder, <LocalApplicationData>/SavedGames/<titleName>, made when it is opened; the game's
// own File and XmlSerializer code (SaveState.cs) reads and writes the files in it.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// The machine's local disk, as a storage device. It is always connected.
    /// </summary>
    public sealed class StorageDevice
    {
        /// <summary>
        /// Always true: the local disk does not go away.
        /// </summary>
        public bool IsConnected
        {
            get { return true; }
        }

        /// <summary>
        /// Opens (and creates if need be) the folder that holds the given title's files.
        /// </summary>
        /// <param name="titleName">The game's name, used as the folder's name.</param>
        /// <returns>The opened container.</returns>
        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(titleName);
        }
    }

    /// <summary>
    /// A title's save folder on the local disk.
    /// </summary>
    public sealed class StorageContainer : IDisposable
    {
        readonly string path;

        internal StorageContainer(string titleName)
        {
            // DoNotVerify: by default the call gives "" when the folder does not exist yet (a
            // fresh home or XDG_DATA_HOME), which would put the saves in the working directory.
            string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                Environment.SpecialFolderOption.DoNotVerify);
            path = System.IO.Path.Combine(root, "SavedGames", titleName);
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// The full path of the container's folder, which exists once the container is open.
        /// </summary>
        public string Path
        {
            get { return path; }
        }

        /// <summary>
        /// Closes the container. It holds nothing open, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
