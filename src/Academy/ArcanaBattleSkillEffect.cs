/*
 * Loads battle effect prefabs from asset bundles packed in a CRI cpk archive, keeps them in a
 * name-keyed table, and spawns pooled copies of them positioned on battle characters. OpenLoad
 * sets the order: bind the archive, register the bundle and prefab names, load the arousal bundle
 * and its material, then load every registered bundle. BattleEffectPlay and the Create methods
 * take instances from that table through the scene pool. Spawned instances are remembered in
 * effects so that AllEffectDestroy and DestroyStanby can release them. loading_count stays above
 * zero, and is_loading stays true, until every nested load coroutine has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Academy.GameData;

namespace Academy
{
	namespace ArcanaBattle
	{
		public class ArcanaBattleSkillEffect : BattleObjectBase
		{
			/// <summary>
			/// One bundle file and the prefab names to load from it; SetLoadBundle keeps one entry
			/// per BundleURL.
			/// </summary>
			public class BundlePathData
			{
				public string BundleURL;
				public List<string> AssetNames = new List<string>();
			}

			/// <summary>
			/// Created in SetCRI and used by every later file load, so SetCRI must complete before
			/// any LoadFile call.
			/// </summary>
			CRI.BindModule	binder_;


			/// <summary>
			/// Prefix joined to every bundle name; Preparation sets it empty, so a URL is just the
			/// bundle name.
			/// </summary>
			string	path_top;

			List<BundlePathData> path_datas = new List<BundlePathData>();


			/// <summary>
			/// Prefab name to loaded prefab Transform; the spawn methods cast entries to Transform,
			/// so only Transforms are stored.
			/// </summary>
			Hashtable effect_table = new Hashtable();

			/// <summary>
			/// Pooled instances spawned by BattleEffectPlay, each held once, so they can be
			/// returned or torn down together.
			/// </summary>
			List<Transform> effects = new List<Transform>();

			public Material	arousal_chara_material
			{
				get;
				set;
			}

			/// <summary>
			/// Raised by OpenLoad, SetCRI and LoadCRI and lowered when each one ends; nested raises
			/// keep is_loading true across every step.
			/// </summary>
			int loading_count;
			/// <summary>
			/// Counts prefabs LoadCRI loaded successfully; it only appears in the log line.
			/// </summary>
			int count;
			public bool	is_loading
			{
				get	{	return loading_count > 0;	}
			}



			public override void Preparation(ArcanaBattleController in_controller)
			{
				base.Preparation(in_controller);

				path_top = string.Empty;
			}

            /// <summary>
            /// Must run as a coroutine. LoadArousalCharaMaterial runs before LoadEffectAll and adds
            /// its own bundle to path_datas. LoadEffectAll therefore reaches that bundle again, but
            /// LoadCRI finds all three names already in effect_table, so that file is not read a
            /// second time.
            /// </summary>
            public IEnumerator OpenLoad()
			{
				Resources.UnloadUnusedAssets();

				loading_count++;

				yield return StartCoroutine( SetCRI() );

				CreateDataList();

				yield return StartCoroutine( LoadArousalCharaMaterial() );

				yield return StartCoroutine( LoadEffectAll() );

				
				loading_count--;
			}


			/// <summary>
			/// Spawns the named effect from effect_table. Center puts it at the origin; otherwise
			/// it goes to arcana_objects[target]. Index 4 gets a vertical offset of +0.2 normally
			/// or -0.08 when reverse is set, so a target at y=1 ends at 1.2 or 0.92. The name must
			/// already be loaded, because the pool receives whatever the table holds for it.
			/// </summary>
			public Transform BattleEffectPlay(string name, int target, bool is_skill = true, float life_time = 2.0f, bool center = false)
			{//	名前, ターゲットになるキャラクターの番号, ターゲットの位置に出すかどうか, 一つのエフェクトの生存時間, センターから発生するかどうか
				Transform trans = GameSystem.scene_controller.PoolObjectCreate( (Transform)effect_table[name] );

				if( center == true )
				{
					trans.position = Vector3.zero;
				}
				else if( target == 4 )
				{
					if( AppGameData.temporary.arcana_battle_container.battle_environment.reverse == false )
						trans.position = AppGameData.temporary.arcana_battle_container.arcana_objects[target].transform.position + Vector3.up * 0.2f;
					else
						trans.position = AppGameData.temporary.arcana_battle_container.arcana_objects[target].transform.position + Vector3.up * -0.08f;
				}
				else
				{
					trans.position = AppGameData.temporary.arcana_battle_container.arcana_objects[target].transform.position;
				}

				// A reused pooled instance already carries the component, so the callback is
				// hooked up only on the first spawn; life_time is reapplied on every call.
				Academy.Effect.EndTimeDespawnEffect et = trans.GetComponent<Academy.Effect.EndTimeDespawnEffect>();
				
				if( et == null )
				{
					et = trans.gameObject.AddComponent<Academy.Effect.EndTimeDespawnEffect>();

					et.push_end = Despawn;
				}

				et.SetTime( life_time );
				
				// Moves the whole hierarchy to layer 9 so the effect draws on the same layer as
				// other battle effects.
				SetLayer( trans, 9 );
				
				// The pool can hand back a Transform already in the list, so it is added only
				// once.
				if( effects.Exists( (ef)=>ef == trans ) == false )
				{
					effects.Add( trans );
				}

				// This effect shows the party card's arousal texture. The mesh can be split in two
				// ways, so all three child names are tried. Here target also indexes
				// battle_.player_party.card_list.
				if( trans && name.Equals("ef_battle_arousal_03") )
				{
					Transform	child = trans.GetChild( 0 );
					if(child)
					{
						Transform	root = child.FindChild( "g_chara" );
						if( root )
						{
							//	メッシュがメッシュ束ねて2パターンある
							Transform	obj = root.FindChild( "o_chara" );
							Transform	obj1 = root.FindChild( "o_chara_01" );
							Transform	obj2 = root.FindChild( "o_chara_02" );

							MeshRenderer	mesh;

							if( obj )
							{
								mesh = obj.GetComponent<MeshRenderer>();
								if( mesh )	mesh.material.mainTexture = battle_.player_party.card_list[target].arousal_texture_;
							}
								
							if( obj1 )
							{
								mesh = obj1.GetComponent<MeshRenderer>();
								if( mesh )	mesh.material.mainTexture = battle_.player_party.card_list[target].arousal_texture_;
							}
								
							if( obj2 )
							{
								mesh = obj2.GetComponent<MeshRenderer>();
								if( mesh )	mesh.material.mainTexture = battle_.player_party.card_list[target].arousal_texture_;
							}
						}
					}
				}

				return trans;
			}

			/// <summary>
			/// Spawns the named effect at the target's target_marker position with the given
			/// rotation. Lifetime, layer and tracking are handled as in the other overload.
			/// </summary>
			public Transform BattleEffectPlay(string name, int target, Quaternion rot, float life_time = 2.0f, int use_index = -1)
			{//	名前,ターゲットになるキャラクターの番号,回転, 一つのエフェクトの生存時間
				Transform trans = GameSystem.scene_controller.PoolObjectCreate( (Transform)effect_table[name],
					AppGameData.temporary.arcana_battle_container.arcana_objects[target].target_marker.transform.position, rot );

				Academy.Effect.EndTimeDespawnEffect et = trans.GetComponent<Academy.Effect.EndTimeDespawnEffect>();
				
				if( et == null )
				{
					et = trans.gameObject.AddComponent<Academy.Effect.EndTimeDespawnEffect>();

					et.push_end = Despawn;
				}
				et.SetTime( life_time );
				
				SetLayer( trans, 9 );
				
				if( effects.Exists( (ef)=>ef == trans ) == false )
				{
					effects.Add( trans );
				}

				// A non-negative use_index sets the "enemy" bool on the Animator of the "body"
				// child. It is true only for index 4; for example, use_index 2 gives false.
				if( use_index >= 0 )
				{
					bool anim_enemy = ( use_index == 4 );

					//	アニメーションまわり
					Animator anim = trans.FindChild( "body" ).GetComponent<Animator>();
					try
					{
						if( anim != null )	anim.SetBool("enemy", anim_enemy);
					}
					catch
					{	Debug.LogWarning("none anim param");	}
				}
				
				return trans;
			}

			/// <summary>
			/// Returns every tracked instance through the scene controller pool and forgets them;
			/// the loaded prefabs in effect_table stay.
			/// </summary>
			public void AllEffectDestroy()
			{
				foreach( Transform tr in effects ) GameSystem.scene_controller.PoolDespown( tr );
				effects.Clear();
			}


			/// <summary>
			/// Registers a prefab to load from a bundle and ignores repeated pairs. For example,
			/// two calls on "ef_battle_defense" with different prefabs produce one entry that holds
			/// both names, and repeating either call changes nothing.
			/// </summary>
			public void SetLoadBundle( string bundle_name, string prefab_name )
			{
				string	bundle_path = path_top + bundle_name;

				BundlePathData	data;

				if( path_datas.Count > 0 && path_datas.Exists( (x)=>x.BundleURL == bundle_path ) )
				{
					data = path_datas.Where( (x)=>x.BundleURL == bundle_path ).ToList()[0];
					if( data.AssetNames.Exists( (x)=>x == prefab_name ) )
					{	//	バンドルとプレハブ名が一致している場合は
						return;
					}
				}
				else
				{
					data = new BundlePathData();
					
					data.BundleURL = bundle_path;

					path_datas.Add( data );
				}

				data.AssetNames.Add( prefab_name );
			}

			/// <summary>
			/// Loads the registered bundles one after another, each waiting for the previous one,
			/// and runs on GameSystem.instance.
			/// </summary>
			public IEnumerator LoadEffectAll()
			{
                Debug.LogWarning("load effect all");

				foreach( BundlePathData data in path_datas )
				{
					yield return GameSystem.instance.StartCoroutine( LoadEffect( data ) );
				}
			}


			/// <summary>
			/// キャッシュ上に確保してあるエフェクトから引っ張ってきて編集する用
			/// </summary>
			public void CreateAll()
			{
				// Spawns one pooled instance for every registered prefab name, including any that
				// failed to load.
				foreach( var data in path_datas )
				{
					foreach( var name in data.AssetNames )
					{
						Create( name );
					}
				}
			}

			/// <summary>
			/// キャッシュ上に確保してあるエフェクトから引っ張ってきて編集する用
			/// </summary>
			public Transform Create( string name )
			{
				// Unlike BattleEffectPlay, this does not set a layer, a lifetime or tracking in
				// effects; the caller owns the instance.
				return GameSystem.scene_controller.PoolObjectCreate((Transform)effect_table[name]);
			}

			/// <summary>
			/// キャッシュ上に確保してあるエフェクトから引っ張ってきて編集する用
			/// </summary>
			public Transform CreateSetDepht(string name, int depth, int sort_order = 0)
			{
				// An EffectDepthSet is added on every call, even to a reused pooled instance, and
				// its queue is set from depth.
				Transform effect_ = GameSystem.scene_controller.PoolObjectCreate( (Transform)effect_table[name] );

				Academy.Common.EffectDepthSet eds = effect_.gameObject.AddComponent<Academy.Common.EffectDepthSet>();

				eds.ReSetQueue(depth);

				return effect_;
			}


			IEnumerator LoadEffect( BundlePathData data )
			{
				yield return GameSystem.instance.StartCoroutine( LoadCRI( data ) );
			}

			/// <summary>
			/// Registers the arousal bundle and loads it at once. Its three prefab names must not
			/// already be in effect_table, because Hashtable.Add throws on a duplicate key. The
			/// "Alp_chara" material from the same bundle goes into arousal_chara_material.
			/// </summary>
			IEnumerator LoadArousalCharaMaterial()
			{
				var	data	= new BundlePathData();
				
				data.BundleURL = path_top + "ef_battle_arousal";

				data.AssetNames.Add( "ef_battle_arousal_01" );
				data.AssetNames.Add( "ef_battle_arousal_02" );
				data.AssetNames.Add( "ef_battle_arousal_03" );
				
				path_datas.Add( data );


				yield return StartCoroutine( binder_.LoadFile( this, data.BundleURL ) );

				byte[]	bytes = binder_.load_files[data.BundleURL];

				AssetBundle	bundle = AssetBundle.CreateFromMemoryImmediate( bytes );

				foreach( var name in data.AssetNames )
				{
                    Debug.Log("load effect name: " + name);
					Object obj = bundle.LoadAsset( name + ".prefab" );
					GameObject gameobj = obj as GameObject;
					Transform trans = gameobj.transform;

					effect_table.Add( name, trans ); 	//	ハッシュテーブルの作成
				}


				Object mate = bundle.LoadAsset( "Alp_chara" );

				arousal_chara_material = mate as Material;


				// Unload(false) frees the bundle's data while keeping the prefabs and material
				// already loaded from it.
				bundle.Unload(false);
			}





			/// <summary> CRIアセットの初期化 </summary>
			IEnumerator SetCRI()
			{
				// Binds the archive file from CRI.BindModule.installTargetPath; every LoadFile
				// call reads its bytes from that binder.
				loading_count++;

				binder_ = new CRI.BindModule();
				
				

				string file = "BattleEffectsANDROID.cpk";
				string path = CRI.BindModule.installTargetPath;

		
				yield return StartCoroutine( binder_.BindCpk( this, path, file, false ) );

				loading_count--;
			}

			/// <summary> CRIからのアセットバンドルのロード </summary>
			IEnumerator LoadCRI( BundlePathData data )
			{
				loading_count++;

				// Collects only names not yet loaded; if none remain, the bundle file is never
				// read.
				List<string>	names = new List<string>();

				foreach( var name in data.AssetNames )
				{
					try
					{
						if( effect_table.Contains( name ) == false )
						{
							names.Add( name );
						}
					}
					catch
					{
						Debug.LogError("error assset bundle load");
					}
				}

				if( names.Count > 0 )
				{
					yield return GameSystem.scene_controller.StartCoroutine( binder_.LoadFile( this, data.BundleURL ) );

					byte[]	bytes = binder_.load_files[data.BundleURL];

					AssetBundle	bundle = AssetBundle.CreateFromMemoryImmediate( bytes );

					foreach( var name in names )
					{
						// Checked again because a name may be loaded while this coroutine waits on
						// the file.
						if( effect_table.Contains( name ) == true ) continue;

						Debug.LogWarning("load effect: " + count + " : " + name);

                        // A missing or non-GameObject asset only logs a warning, so the other
                        // prefabs in the bundle still load.
                        try
                        {
                            Object obj = bundle.LoadAsset(name + ".prefab");
                            GameObject gameobj = obj as GameObject;
                            Transform trans = gameobj.transform;

                            effect_table.Add(name, trans); 	//	ハッシュテーブルの作成

                            //	ここまで行けば、はいReady
                            count++;
                        }
                        catch
                        {
                            Debug.LogWarning("error load effect: " + name);
                        }
					}

					bundle.Unload( false );
				}

				loading_count--;
			}


			/// <summary> 読み込んだアセットを破棄します。 </summary>
			public void DisposeBinder()
			{
				// Does nothing when SetCRI has not run; otherwise it releases the binder and then
				// unloads assets no longer referenced.
				if (binder_ != null)
				{
					binder_.Dispose();

					Resources.UnloadUnusedAssets();
				}
			}

			/// <summary>	キャッシュ上に確保を取るのの設定 </summary>
			void CreateDataList()
			{
				SetLoadBundle("ef_battle_skill_selection", "ef_battle_skill_selection");
				//	防御成功、弾き、カード割れ
				SetLoadBundle("ef_battle_defense", "ef_battle_defense_break_00");
				SetLoadBundle("ef_battle_defense", "ef_battle_defense_break_01");
				SetLoadBundle("ef_battle_defense", "ef_battle_defense_break_02");
				SetLoadBundle("ef_battle_defense", "ef_battle_defense_break_03");
				SetLoadBundle("ef_battle_defense", "ef_battle_defense_defend_00");
				SetLoadBundle("ef_battle_defense", "ef_battle_defense_defend_01");
				SetLoadBundle("ef_battle_defense", "ef_battle_defense_defend_02");
				SetLoadBundle("ef_battle_defense", "ef_battle_defense_defend_03");

				SetLoadBundle("ef_battle_resuscitation", "ef_battle_resuscitation_00");
				SetLoadBundle("ef_battle_lose", "ef_battle_lose");
				SetLoadBundle("ef_battle_rinsen", "ef_battle_rinsen_00");
				SetLoadBundle("ef_battle_cutin_foretel", "ef_battle_cutin_foretel_00");
				SetLoadBundle("ef_battle_cutin_foretel", "ef_battle_cutin_foretel_01");
				SetLoadBundle("ef_battle_cutin_foretel", "ef_battle_cutin_foretel_02");

				if( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.Major )
				{	//	ボス戦のみロード
					if(		AppGameData.temporary.arcana_battle_container.battle_environment.discovery == true	) SetLoadBundle("ef_battle_arcana_discovery", "ef_battle_arcana_discovery_moji");
					else																						SetLoadBundle("ef_battle_arcana_appearance", "ef_battle_arcana_appearance_moji");
					
					if(		AppGameData.temporary.arcana_battle_container.battle_environment.discovery == true	) SetLoadBundle("ef_battle_arcana_discovery", "ef_battle_arcana_discovery_frame");
					else																						SetLoadBundle("ef_battle_arcana_appearance", "ef_battle_arcana_appearance_frame");

					SetLoadBundle("ef_battle_arcana_win", "ef_battle_arcana_win");

					SetLoadBundle("ef_battle_deathblow_arcana", "ef_battle_deathblow_arcana_00");

					if( AppGameData.temporary.arcana_battle_container.battle_environment.major_barriar_type > 0 )
					{
						string bar_data = "ef_battle_barrier_app_" + string.Format("{0:D2}", AppGameData.temporary.arcana_battle_container.battle_environment.major_barriar_type);
						string dis_data = "ef_battle_barrier_dis_" + string.Format("{0:D2}", AppGameData.temporary.arcana_battle_container.battle_environment.major_barriar_type);
						SetLoadBundle("ef_battle_arcana_barrier", bar_data );
						SetLoadBundle("ef_battle_arcana_barrier", dis_data );
					}
					else
					{
						SetLoadBundle("ef_battle_arcana_barrier", "ef_battle_barrier_app_00");
						SetLoadBundle("ef_battle_arcana_barrier", "ef_battle_barrier_dis_00");
					}

				}
				else
				{	//	ボス戦はやられモーションがないので便宜的にボス戦のアルカナ勝利エフェクト使用
					SetLoadBundle( "ef_battle_win", "ef_battle_win" );
				}
			}

			/// <summary> レイヤー再構築 </summary>
			void SetLayer(Transform in_parent, int layer)
			{
				if( in_parent.gameObject.layer == layer )
				{
					return;
				}
				in_parent.gameObject.layer = layer;
				for(int i = 0; i < in_parent.childCount; i++)
				{
					Transform child_ = in_parent.GetChild(i);
					SetLayer(child_, layer);
					child_.gameObject.layer = layer;
				}
			}

			/// <summary> 消し込め </summary>
			public void Despawn(Transform effect)
			{
				battle_.PoolDespown( effect );
			}

			/// <summary>
			/// Gives each tracked instance an AutoDestroyMaterial and starts its teardown after the
			/// binder is disposed, then empties the prefab table. effects is not cleared here.
			/// </summary>
			public override void DestroyStanby ()
			{
				base.DestroyStanby ();

				//	読み込んだアセットを破棄します。
				DisposeBinder();
				
				foreach( var effect in effects )
				{
					effect.gameObject.AddComponent<Academy.Common.AutoDestroyMaterial>().DestroyStanby();
				}

				effect_table.Clear();

			}

			/// <summary>
			/// Drops every reference so the destroyed component holds no assets or instances.
			/// </summary>
			protected override void OnDestroy() {
				base.OnDestroy();
				binder_ = null;
				path_datas.Clear();
				effect_table.Clear();
				path_top = null;
				effects.Clear();
				arousal_chara_material = null;
			}
		}
	}
}
