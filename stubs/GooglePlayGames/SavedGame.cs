// Stand-in for the Google Play Games plug-in's saved games (GooglePlayGames.BasicApi.SavedGame): one file per save in the data folder.
using System;
using System.IO;
using Host;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success,
        TimeoutError,
        AuthenticationError
    }

    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime
    }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
    }

    public struct SavedGameMetadataUpdate
    {
        public TimeSpan UpdatedPlayedTime { get; private set; }

        public struct Builder
        {
            TimeSpan played_;
            public Builder WithUpdatedPlayedTime(TimeSpan playedTime) { played_ = playedTime; return this; }
            /// <summary>
            /// The description is dropped here; the plug-in saves it with the game's metadata.
            /// </summary>
            public Builder WithUpdatedDescription(string description) => this;
            public SavedGameMetadataUpdate Build() => new SavedGameMetadataUpdate { UpdatedPlayedTime = played_ };
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
    }

    internal class SavedGameClient : ISavedGameClient
    {
        class Metadata : ISavedGameMetadata
        {
            public string Filename { get; set; }
        }

        static SavedGameRequestStatus Status() =>
            Device.Offline ? SavedGameRequestStatus.TimeoutError
            : !PlayGamesPlatform.Instance.localUser.authenticated ? SavedGameRequestStatus.AuthenticationError
            : SavedGameRequestStatus.Success;

        static string FileOf(ISavedGameMetadata game) => Device.DataPath("saved_game_" + game.Filename + ".dat");

        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            // The data source and conflict strategy are ignored: with one file per name there is
            // never a conflict to resolve.
            SavedGameRequestStatus status = Status();
            if (status != SavedGameRequestStatus.Success)
                Device.Print("play-games", "saved game " + filename + " failed: " + status);
            Frames.Post(() => callback(status, status == SavedGameRequestStatus.Success ? new Metadata { Filename = filename } : null));
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            SavedGameRequestStatus status = Status();
            if (status == SavedGameRequestStatus.Success)
            {
                // The played time is only printed, not kept; the plug-in stores it in the save's
                // metadata.
                File.WriteAllBytes(FileOf(metadata), updatedBinaryData);
                Device.Print("play-games", "saved game " + metadata.Filename + " written (" + updatedBinaryData.Length + " bytes, played "
                    + updateForMetadata.UpdatedPlayedTime + ")");
            }
            Frames.Post(() => callback(status, metadata));
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            SavedGameRequestStatus status = Status();
            byte[] data = new byte[0];
            if (status == SavedGameRequestStatus.Success)
            {
                string path = FileOf(metadata);
                if (File.Exists(path))
                    data = File.ReadAllBytes(path);
                Device.Print("play-games", "saved game " + metadata.Filename + " read (" + data.Length + " bytes)");
            }
            Frames.Post(() => completedCallback(status, data));
        }
    }
}
