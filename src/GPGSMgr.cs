/*
 * Wraps Google Play Games sign-in, player profile lookups and two cloud saved-game slots for the
 * game's data managers. InitializeGPGS must run first, because it activates the Play Games
 * platform that Authenticate, SignOut and the SavedGame client depend on. Saves turn
 * Game_Data_Manager's JSON into UTF-8 bytes and commit them to a named slot. They report only
 * through Game_Data_Manager flags. Loads open the same slots, read the bytes back and pass the
 * decoded string to PhoneInfoDataCallback or PhoneModulesDataCallback. When IsLogin is false, the
 * profile getters, saves and loads return early or return empty values.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using System;
using System.Text;

public class GPGSMgr :MonoSingleton<GPGSMgr> 
{
    public bool user_login_fail_;
    /// <summary>
    /// Checks Social.localUser for null before reading authenticated, so the property reports false
    /// instead of throwing when there is no local user.
    /// </summary>
    public bool IsLogin{
		get{
            if (Social.localUser == null) {
                return false;
            }
            return Social.localUser.authenticated;
        }
	}

    public void InitializeGPGS () {
        // The saved-game calls below need EnableSavedGames, and GetEMailGPGS relies on
        // RequestEmail.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.
        Builder().
        EnableSavedGames().
        RequestEmail().
        Build();
        // InitializeInstance comes before Activate so that the platform installed as Social.Active
        // carries this configuration.
        PlayGamesPlatform.InitializeInstance (config);
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.Activate();
    }

    /// <summary>
    /// Answers true at once when already signed in. Otherwise it hands the callback to Authenticate
    /// unchanged, so unlike the overload below it never touches owner_id_ or connected_longin_.
    /// </summary>
    public void Login(Action<bool> callback) {
		if (IsLogin) {
			callback(true);
			return;
		}

		Social.localUser.Authenticate (callback);
	}
    public void Login() {
		if (IsLogin) {
			return;
		}

		// On success, marks the local save as connected and binds it to this account. Failure is
		// ignored.
		Social.localUser.Authenticate (new Action<bool> ((isSuccess) => {
			if(isSuccess){
				MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.connected_longin_ = true;
				// The first sign-in fills an empty owner_id_ with the current player id. The check
				// below then compares equal and no reload happens.
				if (string.IsNullOrEmpty(MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.owner_id_)) {
					MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.owner_id_ = MonoSingleton<GPGSMgr>.Instance.GetIDGPGS();
				}
				// A stored id from another account forces a reload. For example, owner_id_ "A"
				// with player "B" signed in calls OnReload.
				if (MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.owner_id_ != MonoSingleton<GPGSMgr>.Instance.GetIDGPGS()) {
					MonoSingleton<Game_Manager>.Instance.OnReload();
				}
			}
		}));
    }
	/// <summary>
	/// Casts Social.Active to PlayGamesPlatform, which holds only after InitializeGPGS has
	/// activated it. Clearing connected_longin_ records the disconnect in the local save.
	/// </summary>
	public void Logout() {
		if (!IsLogin) {
			return;
		}

		((PlayGamesPlatform)Social.Active).SignOut ();
		MonoSingleton<Game_Data_Manager>.Instance.local_save_data_.connected_longin_ = false;
	}


    /// <summary>
    /// The profile getters return null or an empty string when signed out, so callers can test the
    /// result rather than the login state.
    /// </summary>
    public Texture2D GetImageGPGS() {
        if (IsLogin) {
            return Social.localUser.image;
        } else {
            return null;
        }
    }

    public string GetNameGPGS() {
        if (IsLogin) {
            return Social.localUser.userName;
        } else {
            return string.Empty;
        }
    }
    public string GetEMailGPGS() {
        if (IsLogin) {
            // The cast exposes Email, which is not part of the generic Social local user.
            PlayGamesLocalUser game_user = (PlayGamesLocalUser)Social.localUser;
            
            return game_user.Email;
        } else {
            return string.Empty;
        }
    }
    public string GetIDGPGS() {
        if (IsLogin) {
            return Social.localUser.id;
        } else {
            return string.Empty;
        }
    }

    /// <summary>
    /// Signals completion through flags. saved_info_data_ becomes true when the attempt ends, on
    /// every path, and saved_data_fail_ is set as well on any failure, including not being signed
    /// in. saved_data_fail_ is shared with SaveModuleData and is never cleared here.
    /// </summary>
    public void SaveGameData () {
        if (IsLogin == false) {
            MonoSingleton<Game_Data_Manager>.Instance.saved_data_fail_ = true;
            MonoSingleton<Game_Data_Manager>.Instance.saved_info_data_ = true;
            return;
        }

        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        // UseLongestPlaytime keeps the copy with more played time when cached and cloud versions
        // conflict. LoadGameData reads this same slot name.
        savedGameClient.OpenWithAutomaticConflictResolution("grow_phone_info_data", 
            DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime,
            (SavedGameRequestStatus status, ISavedGameMetadata game) => {
            if(status != SavedGameRequestStatus.Success) {
                //saved data fail
                MonoSingleton<Game_Data_Manager>.Instance.saved_data_fail_ = true;
                MonoSingleton<Game_Data_Manager>.Instance.saved_info_data_ = true;
                return;
            }


            // The JSON is built inside the open callback, after the slot is open. An empty result
            // aborts before anything is written.
            string info_json = MonoSingleton<Game_Data_Manager>.Instance.GameDataToJoson();
            if (string.IsNullOrEmpty(info_json)) {
                //saved data fail
                MonoSingleton<Game_Data_Manager>.Instance.saved_data_fail_ = true;
                MonoSingleton<Game_Data_Manager>.Instance.saved_info_data_ = true;
                return;
            }

            byte[] info_data = Encoding.UTF8.GetBytes(info_json);
            ISavedGameClient gameClient = PlayGamesPlatform.Instance.SavedGame;
            SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
            // play_time_ is taken as seconds, so 3600 becomes one hour. This value is what
            // UseLongestPlaytime compares on later opens.
            builder = builder
                .WithUpdatedPlayedTime(TimeSpan.FromSeconds(MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.play_time_))
                .WithUpdatedDescription("Saved game at " + DateTime.Now);
            SavedGameMetadataUpdate updatedMetadata = builder.Build();

            gameClient.CommitUpdate(game, updatedMetadata, info_data,
            (SavedGameRequestStatus st, ISavedGameMetadata g) => {
                // Marks the attempt finished before checking the status, so the done flag is set
                // on success and on failure alike.
                MonoSingleton<Game_Data_Manager>.Instance.saved_info_data_ = true;
                if(st == SavedGameRequestStatus.Success) {
                } else {
                    MonoSingleton<Game_Data_Manager>.Instance.saved_data_fail_ = true;
                }
            });
        });
    }

    /// <summary>
    /// Follows the same flow as SaveGameData, but for the modules slot: it writes ModuleDataToJson
    /// output and signals through saved_modules_data_.
    /// </summary>
    public void SaveModuleData () {
        if (IsLogin == false) {
            MonoSingleton<Game_Data_Manager>.Instance.saved_data_fail_ = true;
            MonoSingleton<Game_Data_Manager>.Instance.saved_modules_data_ = true;
            return;
        }

        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        savedGameClient.OpenWithAutomaticConflictResolution("grow_phone_modules_data", 
            DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime,
            (SavedGameRequestStatus status, ISavedGameMetadata game) => {
            if(status != SavedGameRequestStatus.Success) {
                //saved data fail
                MonoSingleton<Game_Data_Manager>.Instance.saved_data_fail_ = true;
                MonoSingleton<Game_Data_Manager>.Instance.saved_modules_data_ = true;
                return;
            }

            string modules_json = MonoSingleton<Game_Data_Manager>.Instance.ModuleDataToJson();
            if(string.IsNullOrEmpty(modules_json)) {
                //saved data fail
                MonoSingleton<Game_Data_Manager>.Instance.saved_data_fail_ = true;
                MonoSingleton<Game_Data_Manager>.Instance.saved_modules_data_ = true;
                return;
            }
            byte[] modules_data = Encoding.UTF8.GetBytes(modules_json);
            ISavedGameClient gameClient = PlayGamesPlatform.Instance.SavedGame;
            SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
            builder = builder
                .WithUpdatedPlayedTime(TimeSpan.FromSeconds(MonoSingleton<Game_Data_Manager>.Instance.current_game_data_.play_time_))
                .WithUpdatedDescription("Saved game at " + DateTime.Now);
            SavedGameMetadataUpdate updatedMetadata = builder.Build();

            gameClient.CommitUpdate(game, updatedMetadata, modules_data, 
                (SavedGameRequestStatus st, ISavedGameMetadata g) => {
                MonoSingleton<Game_Data_Manager>.Instance.saved_modules_data_ = true;
                if (st == SavedGameRequestStatus.Success) {
                } else {
                    MonoSingleton<Game_Data_Manager>.Instance.saved_data_fail_ = true;
                }
            });
        });
    }
    /// <summary>
    /// Starts both reads one after the other. Each runs asynchronously and reports on its own, and
    /// nothing here orders the two callbacks.
    /// </summary>
    public void LoadSavedPhoneData() {
        LoadGameData ();
        LoadModulesData ();
    }

    /// <summary>
    /// When signed out it returns without calling PhoneInfoDataCallback, so the data manager gets
    /// no failure notice in that case.
    /// </summary>
    void LoadGameData () {
        if (IsLogin == false) {
            return;
        }

        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        savedGameClient.OpenWithAutomaticConflictResolution("grow_phone_info_data", 
            DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime,
            OnSavedGameDataOpenedToRead);
    }

    /// <summary>
    /// A failed open is reported as an empty string with false. On success, the opened metadata is
    /// used to read the slot's bytes.
    /// </summary>
    void OnSavedGameDataOpenedToRead(SavedGameRequestStatus status, ISavedGameMetadata game) {
        if(status != SavedGameRequestStatus.Success) {
            MonoSingleton<Game_Data_Manager>.Instance.PhoneInfoDataCallback (string.Empty, false);
            return;
        }

        ISavedGameClient gameclient = PlayGamesPlatform.Instance.SavedGame;
        gameclient.ReadBinaryData(game, OnReadGameDataCallback);
    }

    void OnReadGameDataCallback (SavedGameRequestStatus status, byte[] data) {
		if(status != SavedGameRequestStatus.Success) {
            MonoSingleton<Game_Data_Manager>.Instance.PhoneInfoDataCallback (string.Empty, false);
			return;
		}

        // Decodes as UTF-8, matching the encoding SaveGameData writes.
        string readData = System.Text.Encoding.UTF8.GetString(data);

        MonoSingleton<Game_Data_Manager>.Instance.PhoneInfoDataCallback(readData, true);
    }
    
    /// <summary>
    /// Mirrors LoadGameData for the modules slot, with the same silent return when signed out.
    /// </summary>
    void LoadModulesData () {
        if (IsLogin == false) {
            return;
        }


        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        savedGameClient.OpenWithAutomaticConflictResolution("grow_phone_modules_data", 
            DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime,
            OnSavedModulesDataOpenedToRead);
    }

    void OnSavedModulesDataOpenedToRead (SavedGameRequestStatus status, ISavedGameMetadata game) {
        if(status != SavedGameRequestStatus.Success) {
            MonoSingleton<Game_Data_Manager>.Instance.PhoneModulesDataCallback (string.Empty, false);
            return;
        }

        ISavedGameClient gameclient = PlayGamesPlatform.Instance.SavedGame;
        gameclient.ReadBinaryData(game, OnReadModulesDataCallback);
    }

    void OnReadModulesDataCallback (SavedGameRequestStatus status, byte[] data) {
		if(status != SavedGameRequestStatus.Success) {
            MonoSingleton<Game_Data_Manager>.Instance.PhoneModulesDataCallback (string.Empty, false);
			return;
		}

        // Decodes as UTF-8, matching the encoding SaveModuleData writes.
        string readData = System.Text.Encoding.UTF8.GetString(data);

        MonoSingleton<Game_Data_Manager>.Instance.PhoneModulesDataCallback(readData, true);
    }

    

}
