/*
 * Saves and restores a battle in progress as an encrypted JSON snapshot named BattleData, so that
 * the battle can be resumed. BattleSave copies the battle container into an ArcanaBattleSaveData
 * and, past the Start state, the live controller and simulator too, then writes it under the
 * resume path. BattleLoad reads the file back into a fresh container and controller. Every read
 * goes through IsSaveData, which accepts a file only if its state is at least Start and its app
 * version is current. LoadSaveData and SaveResourceList build the AES key from
 * GameConfig.ResourceKey in the same way, so the two must stay in step.
 */
using UnityEngine;
using System.IO;

using Encryption;

namespace Academy.ArcanaBattle
{
	public class ArcanaBattleStateParameters
	{
		public const string Tri_Cancel			= "Cancel";
		public const string	Tri_NextState		= "NextState";		//次への進行フラグ
		public const string Tri_Escape			= "Escape";			//逃げるフラグ
		public const string	Tri_Skip			= "Skip";

		public const string Bool_Entry			= "Entry";
		public const string	Bool_Exit			= "Exit";
		public const string Bool_Prophecy		= "Prophecy";
		public const string	Bool_Avoidance		= "Avoidance";
		public const string Bool_IsShopWindowOpen	= "IsShopWindowOpen";
		public const string Bool_EventBattleReStart	= "EventBattleReStart";

		public const string	Int_ArcanaType		= "ArcanaType";		//アルカナタイプ
		public const string Int_BattleSelect	= "BattleSelect";
		public const string Int_BattleStatus	= "BattleStatus";		// -1:Lose／0:None／1:Win
		public const string Int_TotalTurn		= "TotalTurn";
		public const string Int_EventBattleResult	= "EventBattleResult";		// eventバトルの結果
	}

	public class ArcanaBattleResume
	{
		public const string	SettingFileName = "BattleData";
		public const string dummy_file_name = "Temp";

		public const int file_size = 5;

		/// <summary>
		/// Resume directory. SaveResourceList always writes here, while the public IsSaveData()
		/// checks the install path before this one.
		/// </summary>
		public static string file_path { get { return CRI.BindModule.saveDataTargetPath; } }

		/// <summary>
		/// Snapshots the current battle for the given state. It skips rest battles and any
		/// container whose resume_state is zero or more. For Start it writes a reduced snapshot in
		/// which the controller, simulator and event fields keep their defaults.
		/// </summary>
		public static void BattleSave(BattleResumeState battle_state)
		{
			// The Rest check runs before the null test, so a rest battle returns silently without
			// the error log below.
			if(AppGameData.temporary.arcana_battle_container != null && AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)Academy.GameData.BattleType.Rest)
			{
				// 休憩所では呼ばれない
				return;
			}

			Academy.GameData.ArcanaBattleContainer battle_container = AppGameData.temporary.arcana_battle_container;
			if(battle_container == null)
			{
				Debug.LogError("BattleContainer is null");
				return;
			}

			var battle_envirnment = battle_container.battle_environment;
			if (battle_envirnment.battle_type == (int)Academy.GameData.BattleType.Rest) return;
			if (battle_envirnment.battle_type == (int)Academy.GameData.BattleType.TimeAttackRest) return;
			// BattleLoad stores the loaded state in resume_state, so a resumed container whose
			// state is zero or more is not saved over by this method.
			if( battle_container.resume_state >= 0 )
			{
				return;
			}

			// 抽選状態はここでクリア
			if( battle_state == BattleResumeState.Start )
			{
				battle_envirnment.roulette_result = null;
			}
			
			var save_file = new ArcanaBattleSaveData();
			// At load time this must equal BuildSetting.GetVersion(false). Otherwise IsSaveData
			// rejects the file and, on the resume path, overwrites it.
			save_file.app_version = BuildSetting.GetVersion(false);
			save_file.battle_state = (int)battle_state;
			// Past Start the scene controller is cast to ArcanaBattleController, so these states
			// may only be saved while that controller is the current scene. For Start these fields
			// keep the defaults set in ArcanaBattleSaveData, for example player_mp -1.
			if( battle_state != BattleResumeState.Start )
			{
				ArcanaBattleController battle = GameSystem.scene_controller as ArcanaBattleController;
				save_file.player_mp = battle.player_command.current_mp;
				save_file.prophecy_count = battle.player_command.current_prophecy_point;
				save_file.use_prophecy = battle.player_command.used_prophecy;
				save_file.player_skills = battle.pcskills;

				// Only these ten simulator fields are copied into a new SimulateParameter, and
				// BattleLoad copies the same ten back. A field added on one side must also be
				// added on the other.
				save_file.simulater = new SimulateParameter();
				save_file.simulater.battle_type = battle.simulater.battle_type;
				save_file.simulater.list_id_priority_ = battle.simulater.list_id_priority_;
				save_file.simulater.turn_stacks_ = battle.simulater.turn_stacks_;
				save_file.simulater.victory_turn = battle.simulater.victory_turn;
				save_file.simulater.CurrentTurn = battle.simulater.CurrentTurn;
				save_file.simulater.enemy_skill_wait_turn_ = battle.simulater.enemy_skill_wait_turn_;
				save_file.simulater.enemy_skill_wait_turns_ = battle.simulater.enemy_skill_wait_turns_;
				save_file.simulater.victory_percentage_ = battle.simulater.victory_percentage_;
				save_file.simulater.victory_unnown_num_ = battle.simulater.victory_unnown_num_;
				save_file.simulater.full_stacks = battle.simulater.full_stacks;

				save_file.arcana_params = battle_container.arcana_params;
				save_file.print_flags = battle.player_command.print_flags;	

				// イベントバトル用の変数
				save_file.event_battle = battle_container.event_battle;
				save_file.event_present_list = battle_container.event_present_list;
				save_file.skillItem = battle_container.skillItem;
				save_file.used_skill_id_list = battle_container.used_skill_id_list;
			}
			// These fields are written for every state, including Start.
			save_file.friend_data				= battle_container.friend_data;
			save_file.battle_environment		= battle_container.battle_environment;
			save_file.battle_arcana_list		= battle_container.battle_arcana_list;
			save_file.battle_support			= battle_container.battle_support;
			save_file.battle_enemy				= battle_container.battle_enemy;
			save_file.battle_arcana_entry_list	= battle_container.battle_arcana_entry_list;
			save_file.is_event_battle			= battle_container.is_event_battle;
			save_file.stop_probability			= battle_container.stop_probability;
			// The current amethyst count travels inside the environment, and BattleLoad writes it
			// back to the user's item data.
			save_file.battle_environment.after_amethyst = GameSystem.user.item_data.amethyst;

			// イベントバトルの場合は書き換える
			if (save_file.is_event_battle == true)
			{
				save_file.battle_environment.is_tutorial = battle_container.battle_environment.is_tutorial;
				save_file.battle_environment.return_point = battle_container.battle_environment.return_point;
			}

			// The directory must exist before SaveResourceList writes path/BattleData, because
			// that method only logs a failed write.
			if (!System.IO.Directory.Exists(file_path)) {
				System.IO.Directory.CreateDirectory(file_path);
			}


			SaveResourceList(save_file, SettingFileName);
			Debug.LogWarningFormat("battle save data: {0}, state : {1}", SettingFileName, battle_state);
		}

		/// <summary>
		/// Rebuilds the battle from the resume file into a new container that replaces any current
		/// one. It does nothing when there is no valid file or when the current container has
		/// is_none_resume set. Past Start it also needs the current scene controller to be an
		/// ArcanaBattleController.
		/// </summary>
		public static void BattleLoad()
		{
			Academy.GameData.ArcanaBattleContainer battle_container = AppGameData.temporary.arcana_battle_container;
			ArcanaBattleSaveData load_file;
			if( !IsSaveData( out load_file ) ||
				(battle_container != null && battle_container.is_none_resume) )
			{
				Debug.LogWarning("not battle save data");
				return;
			}

			AppGameData.temporary.arcana_battle_container = new Academy.GameData.ArcanaBattleContainer();
			battle_container = AppGameData.temporary.arcana_battle_container;
			// While this is zero or more, BattleSave skips this container.
			battle_container.resume_state = load_file.battle_state;
			if( load_file.battle_state != (int)BattleResumeState.Start )
			{
				ArcanaBattleController battle = GameSystem.scene_controller as ArcanaBattleController;
				battle.player_command.current_mp			= load_file.player_mp;
				battle.player_command.current_prophecy_point= load_file.prophecy_count;
				battle.player_command.used_prophecy			= load_file.use_prophecy;
				battle.pcskills								= load_file.player_skills;

				// A fresh BattleSimulate is created, so any simulator state outside the ten saved
				// fields starts from its defaults.
				battle.simulater = new BattleSimulate();
				battle.simulater.battle_type				= load_file.simulater.battle_type;
				battle.simulater.list_id_priority_			= load_file.simulater.list_id_priority_;
				battle.simulater.turn_stacks_				= load_file.simulater.turn_stacks_;
				battle.simulater.victory_turn				= load_file.simulater.victory_turn;
				battle.simulater.CurrentTurn				= load_file.simulater.CurrentTurn;
				battle.simulater.enemy_skill_wait_turn_		= load_file.simulater.enemy_skill_wait_turn_;
				battle.simulater.enemy_skill_wait_turns_	= load_file.simulater.enemy_skill_wait_turns_;
				battle.simulater.victory_percentage_		= load_file.simulater.victory_percentage_;
				battle.simulater.victory_unnown_num_		= load_file.simulater.victory_unnown_num_;
				battle.simulater.full_stacks				= load_file.simulater.full_stacks;

				battle_container.player_skills				= load_file.player_skills;
				battle_container.player_mp					= load_file.player_mp;

				// 印フラグを復帰
				battle.player_command.print_flags			= load_file.print_flags;

				battle_container.friend_data				= load_file.friend_data;
				// Party and support are set through setter methods rather than by field
				// assignment; the enemy is set the same way at the end.
				battle_container.SetPartyArcana(load_file.battle_arcana_list);
				battle_container.SetSupportArcana(load_file.battle_support);
				battle_container.battle_arcana_entry_list	= load_file.battle_arcana_entry_list;
				battle_container.arcana_params				= load_file.arcana_params;
				
                //イベントバトルのデータ
				battle_container.event_battle				= load_file.event_battle;
				battle_container.event_present_list			= load_file.event_present_list;
				// Restored from the used_skill_id_list that BattleSave wrote for this snapshot.
				battle_container.used_skill_id_list			= load_file.used_skill_id_list;
                battle_container.skillItem                  = load_file.skillItem;				
			}

			// The amethyst count saved with the snapshot overwrites the user's current count.
			GameSystem.user.item_data.amethyst = load_file.battle_environment.after_amethyst;
			battle_container.is_event_battle			= load_file.is_event_battle;
			battle_container.battle_environment			= load_file.battle_environment;
			
			// Example: a non-event battle with return_point 3 gets is_recover_event_battle true
			// and is rewritten to is_tutorial false and return_point 7. An event tutorial battle
			// stays unchanged when is_none_resume_event_battle is set.
			bool is_recover_event_battle = false;
			is_recover_event_battle |= battle_container.battle_environment.is_tutorial;
			is_recover_event_battle |= (battle_container.battle_environment.return_point == 3);

			if( battle_container.is_event_battle )
				is_recover_event_battle &= (!AppGameData.temporary.is_none_resume_event_battle);

			if (is_recover_event_battle)
			{
				battle_container.battle_environment.is_tutorial = false;
				battle_container.battle_environment.return_point = 7;
			}

			battle_container.stop_probability			= load_file.stop_probability;
			// Support status is reset on every load instead of being taken from the saved
			// environment.
			battle_container.battle_environment.support_status = (int)BattleSupportObject.ReliefStatus.Noce;
			battle_container.SetEnemyArcana(load_file.battle_enemy);

			Debug.LogWarningFormat("resume load end: {0}, state : {1}", SettingFileName, (BattleResumeState)load_file.battle_state);
		}

		/// <summary>
		/// Reports whether any valid file exists, checking the install path first and then the
		/// resume path. Only the resume check can overwrite a file whose version does not match.
		/// </summary>
		public static bool IsSaveData()
		{
			ArcanaBattleSaveData setting_file;
			if(IsSaveData( out setting_file, CRI.BindModule.installTargetPath ))
			{
				return(true);
			}
			// インストール先も無ければ、レジューム先も確認
			ArcanaBattleSaveData resume_file;
			return( IsSaveData( out resume_file ) );
		}
		
		/// <summary>
		/// Resume-path lookup used by BattleLoad and GetState.
		/// </summary>
		static private bool IsSaveData( out ArcanaBattleSaveData save_data )
		{
			return( IsSaveData( out save_data, file_path ) );
		}

		/// <summary>
		/// Returns a file only if it exists, decrypts, has battle_state at least Start and matches
		/// the current app version. A version mismatch deletes the resume file only when the
		/// mismatched file was found under the resume path.
		/// </summary>
		static private bool IsSaveData( out ArcanaBattleSaveData save_data, string path )
		{
			// A missing file counts as no data and LoadSaveData is never called. A file that fails
			// to decrypt or parse returns false and is left in place.
			if (System.IO.File.Exists( Path.Combine(path, SettingFileName)) )
			{
				save_data = LoadSaveData( SettingFileName, path );
				if(save_data == null)
				{
					return(false);
				}
				if( save_data.battle_state < (int)BattleResumeState.Start )
				{
					save_data = null;
					return(false);
				}
				string app_version = save_data.app_version;
				if( !string.Equals( app_version, BuildSetting.GetVersion(false) ) )
				{
					Debug.LogWarning("disagreement \"app_version\".");
					save_data = null;
					if( path == file_path )
					{
						DeleteSave();
					}
					return(false);
				}
				return(true);
			}
			save_data = null;
			return(false);
		}

		/// <summary>
		/// Returns the saved battle_state, or -1 when the resume path holds no valid file.
		/// </summary>
		public static int GetState()
		{
			ArcanaBattleSaveData load_file;
			int result = -1;
			if( IsSaveData( out load_file ) )
			{
				result = load_file.battle_state;
			}
			else
			{
				Debug.LogWarning("none save data state");
			}
			return(result);
		}

		/// <summary>
		/// The file is overwritten with a default ArcanaBattleSaveData instead of being removed. It
		/// then holds battle_state 0 and a null app_version, so a later check rejects it, at the
		/// latest by the version compare against a non-null current version.
		/// </summary>
		public static void DeleteSave()
		{
			Debug.LogWarning("delete start : save data");
			SaveResourceList( new ArcanaBattleSaveData(), SettingFileName );
		}
		
		/// <summary>
		/// Decrypts path/file_name with an AES key made from the first and second 16 characters of
		/// GameConfig.ResourceKey, then parses the JSON. A null buffer or any exception returns
		/// null, including a key shorter than 32 characters.
		/// </summary>
		private static ArcanaBattleSaveData LoadSaveData( string file_name, string path )
		{
			try
			{
				using (SecureFile sf = new SecureFile())
				{
                    var _key1 = GameConfig.ResourceKey.Substring(0, 16);
                    var _key2 = GameConfig.ResourceKey.Substring(16, 16);
					var aes = new AES();
					aes.SetAesKey(_key1, _key2);

					string fileName = path + "/" + file_name;
	
					byte[] _mem;
					sf.Load(fileName, aes, out _mem);
					
					if (_mem == null) {
						Debug.LogWarning("faild load data.");
						return(null);
					}
				
					return sf.GetJson<ArcanaBattleSaveData>();
				}
			}
			catch
			{
				Debug.LogWarning("faild load data.");
				return(null);
			}
		}

		/// <summary>
		/// Serialises save_data to JSON and encrypts it into file_path/file_name with the same key
		/// halves as LoadSaveData. Any exception is only logged, so callers cannot tell that a
		/// write failed.
		/// </summary>
		private static void SaveResourceList(object save_data, string file_name)
		{
			try
			{
				using (SecureFile secure_file = new SecureFile())
				{
                    var _key1 = GameConfig.ResourceKey.Substring(0, 16);
                    var _key2 = GameConfig.ResourceKey.Substring(16, 16);
					var aes = new AES();
					aes.SetAesKey(_key1, _key2);
	
					string fileName = file_path + "/" + file_name;
	
					secure_file.SetJson(save_data);
					secure_file.Save(fileName, aes, false);
				}
			}
			catch
			{
				Debug.LogWarning("faild save data.");
			}
		}
	}
}
