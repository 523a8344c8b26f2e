/*
 * Loads skill scripts written in Lua, renames their functions so that each skill has its own set,
 * compiles them into one shared NLua state, and plays a skill by calling its script step by step
 * as a Unity coroutine. Preparation must run first. It creates the binder and exposes this
 * component to Lua as BATTLE, which the scripts use to call back into the public effect, sound,
 * animation, damage and wait methods. Loading runs from SetSkillData or SetSkillFile through
 * LoadLuaFiletoString, LoadEncryptTextData and LuaFileLoad, and ends with SetEffectName. SkillFile
 * records every key whose load has started, so LoadLuaFiletoString compiles a key only once.
 * PlaySkill sets the per-play globals and rebuilds the script's coroutine with ReStart plus the
 * key. LuaCoroutine then calls Start plus the key repeatedly while luafunc stays true, waiting
 * waitsec times timerate seconds after each call.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NLua;
using NLua.Exceptions;
using UnityEngine;
using Academy;
using Academy.Arcana;
using Academy.GameData;
using Academy.Sound;
using CRI;

namespace Academy.ArcanaBattle
{
	//	スキルデータを管理し、実行までをコントロールするコンポーザ。
	public class ArcanaBattleSkill : BattleObjectBase {
		//	----------------------------------------------------------------
		#region スキルデータを扱うクラス
		public delegate void OnLoadEncryptTextDataCallback( string text ,int skill_id );

		/// <summary>
		/// Holds the format string that SkillIDtoLuaFileName picked for the current load.
		/// LoadLuaFiletoString overwrites it on every load and formats it with the skill id.
		/// </summary>
		private string SkillLuaFilePath = string.Empty;
		/// <summary>
		/// Used for ids below 10001 and pads them to three digits, e.g. skill 5 loads
		/// ArcanaBattle/skill/skill_005.lua.
		/// </summary>
		private const string SkillLuaFilePath_ = "ArcanaBattle/skill/skill_{0:000}.lua";
		/// <summary>
		/// Used for ids of 10001 and above and pads them to five digits, e.g. 12345 loads
		/// skill_12345.lua.
		/// </summary>
		private const string PlayerSkillLuaFilePath_ = "ArcanaBattle/skill/skill_{0:00000}.lua";
		/// <summary>
		/// GetResourceCode checks this table for an exact key first, then for the first key that
		/// contains the requested name.
		/// </summary>
		public Dictionary< string ,ResourceManager.ResourceCode > resource_code_list_ = new Dictionary< string ,ResourceManager.ResourceCode >();
		
		/// <summary>
		/// Keyed by SkillIDtoKeyName. The value is only a marker that is stored before the text
		/// loads, so a present key means loading has started, not that it succeeded.
		/// </summary>
		private Dictionary< string ,string > SkillFile = new Dictionary< string ,string >();
		
		/// <summary>
		/// One Lua state is shared by every skill script, and all script functions live in its
		/// globals. LuaFileLoad therefore appends the skill key to each function name.
		/// </summary>
		public Lua env = new Lua();
		#endregion

		//	----------------------------------------------------------------
		#region 定数
		private const float non_action_wait_ = 1.0f;
		/// <summary>
		/// PlaySkill hands this value and non_action_wait_ to Lua as globals of the same names.
		/// </summary>
		private const float avoid_action_wait_ = 0.2f;
		/// <summary>
		/// is_text_load reports true while this is above zero, and LoadLuaFiletoString decrements
		/// it after each load.
		/// </summary>
		private int text_load_count = 0;
		/// <summary>
		/// Wait sets this during a Lua step, and LuaCoroutine resets it to zero before each step
		/// and then sleeps for it.
		/// </summary>
		private float waitsec = 0.0f; // Luaから送られてきた待ち時間
		/// <summary>
		/// Keeps the loop in LuaCoroutine running. It is cleared by a Lua error, by the prophecy
		/// skip, or from Lua through LuaStat and SetLuaStatPending.
		/// </summary>
		private bool luafunc = true;				//	Luaの処理

		// check lua functions is pending
		private bool luafunc_pending = false;
		private const int debug_skill = -1;
		#endregion
		
		/// <summary>
		/// Created in Preparation and disposed in OnDestroy. Lua reaches it only through the
		/// read-only binder property.
		/// </summary>
		private CRI.BindModule binder_ = null;
		public bool isLuaCompiled = false;
		public bool is_text_load { get { return 0 < text_load_count; } }
		private List< int > LoadSkillId = new List<int>();
		
		private bool is_major = ( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == ( int )Academy.GameData.BattleType.Major );

		/// <summary>
		/// Multiplies every wait in LuaCoroutine. PlaySkill sets it to 0.5 when the game runs
		/// faster than normal, so a Lua Wait(1.0) then sleeps 0.5 s.
		/// </summary>
		private float timerate = 1f;

		/// <summary>
		/// Line break that LuaFileLoad inserts when it wraps script code in new function
		/// definitions.
		/// </summary>
		private string br = Environment.NewLine;
		
		//	----------------------------------------------------------------
		public override void Preparation( ArcanaBattleController in_controller ){
			base.Preparation( in_controller );
			// LuaCoroutine and OnDestroy use this binder, and OnDestroy disposes it.
			binder_ = new CRI.BindModule();
			
			// ルアー環境セットアップ
			env.LoadCLRPackage();
			env["BATTLE"] = this;
		}
		
		//	----------------------------------------------------------------
		#region スキルロード処理
		public IEnumerator PreSetSkills(){
			// 通常攻撃はすべてのプレイで必要なのでファイルを読み込んでおく。
			yield return StartCoroutine( SetSkillData( 0 ) );
			// ステータス変化と変化解除のファイルを読み込んでおく。
			yield return StartCoroutine( SetSkillData( -1 ) );
			// 最後の防衛
			yield return StartCoroutine( SetSkillData( -2 ) );
			// 生存
			yield return StartCoroutine( SetSkillData( -4 ) );
			// 死神のひと振り ( -3は用途別ににidが使われているので 個体索敵で用いているskill_id 36 を直接取得させる様に )
			yield return StartCoroutine( SetSkillData( 36 ) );
			// ファイアウォール ルール解説に使用
			yield return StartCoroutine( SetSkillData( -5 ) );
			// The class attack script is only loaded for Major battles.
			if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == ( int )Academy.GameData.BattleType.Major){
				// クラス攻撃
				yield return StartCoroutine( SetSkillData( -3 ) );
			}
		}
		#endregion

		//	----------------------------------------------------------------
		/// <summary>
		/// スキル再生処理
		/// </summary>
		/// <param name="skill_id">発動スキルの識別ID</param>
		/// <param name="use_arcana">攻撃実行者のカードID</param>
		/// <param name="reactions">リアクロードの配列</param>
		/// <param name="status">付与状態異常</param>
		/// <returns></returns>
		public IEnumerator PlaySkill( int skill_id ,int use_arcana ,BattleReactionStack[] reactions ,List< int > status ){

			// Nothing in PlaySkill sets timerate back to 1, so once it is halved it stays halved
			// for later skills played by this component.
			if(Time.timeScale > 1f){
				timerate = 0.5f;
			}

			// Only the first reaction is checked, so critical stays false when there are no
			// reactions.
			bool critical = false;
			if( reactions.Length > 0 ){
				// クリティカルがありうるのは先頭のみなので.
				critical = reactions[ 0 ].is_critical;
			}
			// 敵スキルは状態異常別のスキルを再生
			if( status.Exists( s => s == ( int )Academy.GameData.BattleConst.StatusEffectValueComb.StatusEffectValue_Blind ) || skill_id == -1 ){
				// ステータス変化
				skill_id = -1;
			}
			// This check runs after the blind check, so guard wins when both statuses are present:
			// blind alone gives -1, and blind plus guard gives -2. Ids -1 and 0 both reach the
			// else branch and update the skill info display, while -3 and -5 do not.
			if (status.Exists(s => s == (int)Academy.GameData.BattleConst.StatusEffectValueComb.StatusEffectValue_guard) || skill_id == -2) {
				// 最後の防衛
				skill_id = -2;
			} else if (skill_id != -3 && skill_id != -5) {
				//クラス攻撃以外
				//ファイアウォールは元スキル名称を使って解説を出す為ここも通さない
				battle_.battle_info.Hide(BattleObjectBase.HideStates.MoveHide);
				battle_.battle_info.Hide(BattleObjectBase.HideStates.MoveDisplay); //強制的に表示する
				battle_.SetArcanaSkillInfomation( use_arcana ,skill_id );
			}
			// The sound choice depends only on use_arcana being the Enemy list type, and every
			// other value plays the arcana sound.
			if( use_arcana == ( int )Academy.GameData.ArcanaBattleConst.ListType.Enemy ){
				AtomAudioPlayer.Play( "BATTLE_ENEMY_ACTION" ,false ,false );
			}else{
				AtomAudioPlayer.Play( "BATTLE_ARCANA_ACTION" ,false ,false );
			}
			
			// 味方がファイアウォールを張っている時敵に処理を出さない為早期リターン
			if( use_arcana == ( int )Academy.GameData.ArcanaBattleConst.ListType.Arcana ){
				// This early exit comes after the sound and the skill info update, so those still
				// happen while a firewall is up.
				if( status.Exists( s => s == ( int )Academy.GameData.BattleConst.StatusEffectValueComb.StatusEffectValue_FireWall ) ){
					yield break;
				}
			}
			
			string skillid = SkillIDtoKeyName( skill_id );
			// Loads the skill on demand when preloading did not cover it, and waits for the
			// compile before going on.
			if( !SkillFile.ContainsKey( skillid ) ){
				// スキルロード
				yield return StartCoroutine( SetSkillData( skill_id ) );
				Debug.Log( "SkillFile not Found " + skillid + " add now PreCompiled." );
			}
			
			// スキルで使用するのにリアクロード配列を使いやすい形に変更する.
			// 回避判定とヒット判定が同時発生開放されると同時に回避処理とヒット処理が行われてしまうため
			// luaでテーブルを引数にしたときにはStackPlugが必要になるので.
			var avoid_reactions = reactions.Where( data => data.avoid == true ).ToList();
			// Each reaction goes into exactly one of these lists by its avoid flag. Lua receives
			// both lists and also the full array.
			var hit_reactions = reactions.Where( data => data.avoid == false ).ToList();
			
			// スキル発行をLuaにさせる為に必要な変数をLuaにセットする
			env["use_arcana"] = use_arcana;
			env["reactions"]= reactions;
			env["reactions_length"] = reactions.Length;
			env["skill_id"] = skill_id;
			env["critical"] = critical;
			env["status"] = status;
			env["status_count"] = status.Count;
			env["non_action_wait_"] = non_action_wait_;
			env["avoid_action_wait_"] = avoid_action_wait_;
			env["avoid_reactions"] = avoid_reactions;
			env["avoid_reactions_count"] = avoid_reactions.Count;
			env["hit_reactions"] = hit_reactions;
			env["hit_reactions_count"] = hit_reactions.Count;
			// Turns the step loop back on for this play, unless SetLuaStatPending has locked
			// luafunc.
			LuaStat( true );
			
			// 演出中にリトライを行った場合にLuaが再定義されず
			// Nullエラーになるため再定義する. NLuaの仕様のゆえんか, 直接呼び出さないといけない.
			string ReExecute = "ReStart" + skillid;
			// ReStart plus the key exists only because LuaFileLoad turned the script's local
			// coroutine line into this function. Calling it rebuilds the coroutine, so a retry
			// during an effect starts fresh.
			LuaFunction lf = env.GetFunction( ReExecute );
			if( lf == null ){
				Debug.Log( "LuaFunction not found. " + ReExecute );
				yield break;
			}
			// On a Lua error the loop flag is cleared and the exception is rethrown, which ends
			// this coroutine before any step runs.
			try{
				lf.Call();
			}catch( LuaException e ){
				Debug.LogError(FormatException(e));
				LuaStat(false);
				throw e;
			}

			// Luaでコルーチンを使うのは制御やパフォーマンスを考えると分けるようにしたほうがいいとのこと
			// Luaのエラーが出された時にわかりづらくなるかもしれないからLua側のStart内でコルーチンか分けないかもしれない
			string Execute = "Start" + skillid;
			// PlaySkill resumes only after the step loop has finished.
			yield return StartCoroutine( LuaCoroutine( Execute ) );

			// After a normal attack (id 0), this turns the die material off on the first
			// reaction's object.
			if (skill_id == 0 && reactions.Length > 0) {
				SetDieMatelial(reactions[0].id, false);
			}	
		}

		//--------------------------------------------------
		//精霊回転エフェクト再生
		public void BattleEffectPlayRotate( int user_index, int target_index, string name ){
			Vector3 vec1 =	AppGameData.temporary.arcana_battle_container.arcana_objects[user_index].target_marker.transform.position;
			Vector3 vec2 =	AppGameData.temporary.arcana_battle_container.arcana_objects[target_index].target_marker.transform.position;		
			Quaternion q = Quaternion.identity;
			float dx = vec2.x - vec1.x;
			float dy = vec2.y - vec1.y;
			// Atan2 gives the angle from the user's marker to the target's marker. Subtracting 90
			// measures that angle from +Y instead of +X, so a target straight to the right gives
			// -90 degrees and one straight above gives 0.
			float rad = Mathf.Atan2(dy, dx);
			float deg = rad * Mathf.Rad2Deg - 90f;
			q = Quaternion.AngleAxis(deg, Vector3.forward);
			// The effect is placed on the target index with this rotation and a time of 2, and
			// user_index is passed on as well.
			battle_.effect_manager.BattleEffectPlay( name, target_index, q, 2f, user_index);
		}
		
		//	luaのエラーを読みやすく整形する
		public static string FormatException(LuaException e)
		{
			// Drops the last two characters of Source, and the message comes first with the
			// trimmed source on the next line. The empty-string argument fills slot {1}, which the
			// format never prints.
			string source = !string.IsNullOrEmpty(e.Source) ? e.Source.Substring(0, e.Source.Length - 2) : "<no source>";
			return string.Format("{0}\nLua (at {2})", e.Message, string.Empty, source);
		}

		//	----------------------------------------------------------------
		#region 共通ロジック処理
		public void LoadCard( int use_arcana ,string Fnc ){
			// The texture load runs as its own coroutine, so LoadCard returns before card_obj is
			// set in Lua.
			var card_obj = battle_.player_party.card_list[use_arcana];
			StartCoroutine( LoadArousalTexture( card_obj, Fnc ) );
		}
		// テクスチャロードするまで待つようにする.
		public IEnumerator LoadArousalTexture( ArcanaCardObject card_obj ,string Fnc ){

			// 覚醒絵ロード
			yield return StartCoroutine( card_obj.LoadArousalTexture() );

			//	call lua.
			env["card_obj"] = card_obj;
		}

		public void BattleEffectPlay( string name ,int reaction_id ) {
			// Any exception from the effect manager is logged with the effect name and swallowed,
			// so the current Lua step carries on. This form uses a time of 2 and no centering.
			try{
				battle_.effect_manager.BattleEffectPlay( name ,reaction_id ,true ,2f ,false );
			}catch{
				Debug.LogError( "Error effect play: " + name );
			}
		}

		public void BattleEffectPlay( string name ,int reaction_id ,float time ) {
			try{
				battle_.effect_manager.BattleEffectPlay( name ,reaction_id ,true ,time ,false );
			}catch{
				Debug.LogError( "Error effect play: " + name );
			}
		}

		public void BattleEffectPlay( string name ,int reaction_id ,float time ,bool center ) {
			try{
				battle_.effect_manager.BattleEffectPlay( name ,reaction_id ,true ,time ,center );
			}catch{
				Debug.LogError( "Error effect play: " + name );
			}
		}

		public void BattleEffectPlay( string name ,int reaction_id ,Vector3 pos ) {
			try{
				// This overload and the next one move the returned effect object to pos. An
				// exception there is logged the same way.
				battle_.effect_manager.BattleEffectPlay( name ,reaction_id ,true ,2f ,false ).transform.position = pos;
			}catch{
				Debug.LogError( "Error effect play: " + name );
			}
		}

		public void BattleEffectPlay( string name ,int reaction_id ,Vector3 pos , float time ) {
			try{
				battle_.effect_manager.BattleEffectPlay( name ,reaction_id , true ,time ,false ).transform.position = pos;
			}catch{
				Debug.LogError( "Error effect play: " + name );
			}
		}

		//	unload
		public void UnloadCard( ArcanaCardObject card_obj ){
			// 覚醒絵破棄処理
			card_obj.ArousalTextureDestry();
			// Clearing the parameter only affects this method's local copy.
			card_obj = null;
		}

		public void ScreenFadeIn( bool flg = false ) {
			Academy.GameSystem.fade_controller.FadeIn( flg , 0.3f );
		}
		
		public void ScreenFadeOut( int depth = 100 ,float alpha = 0.5f ,float fade_time = 0.60f) {
			Academy.GameSystem.fade_controller.FadeOut( depth , alpha , fade_time );
		}
		#endregion

		/*========================================================*/
		public void Soundlist() {
			// Sets the se_id global to the Se_00 member.
			Academy.Sound.SoundNameList.SoundList se_id = SoundNameList.SoundList.Se_00;
			env["se_id"] = se_id;
		}

		public void Get_suit_id(int use_arcana) {
			int suit_id = AppGameData.temporary.arcana_battle_container.arcana_objects[use_arcana].arcana.suit;
			env["suit_id"] = suit_id;
		}

		public void Get_suit_data(int suit_id){
			SuitData suit_data = GameSystem.arcana_manager.GetSuitData(suit_id);
			env["suit_data"] = suit_data;
		}

		public void Set_se(string se) {
			// Enum.Parse throws when se does not name a SoundList member. Nothing here catches
			// that, so the error reaches the Lua call.
			SoundNameList.SoundList se_id = (SoundNameList.SoundList)Enum.Parse(typeof(SoundNameList.SoundList), se);
			env["se_id"] = se_id;
		}

		public void PlaySound( string se ) {
			try{
				// Looks up the cue sheet for this sound name, and any failure is logged rather
				// than thrown.
				string sheet = AtomAudioPlayer.GetSheetName(se);
				AtomAudioPlayer.Play( sheet , se ,false, false );
			}catch{
				Debug.LogError( "play lua SE : " + se );				
			}
		}

		public void AttackAnimation( int reactions_id ){
			try{
				// Unlike the next few helpers, a failure here is logged instead of propagating to
				// Lua.
				AppGameData.temporary.arcana_battle_container.arcana_objects[reactions_id].AttackAnimation();
			}catch{
				Debug.LogError("play animation id: " + reactions_id);				
			}
		}

		public void MoveAttackAnimation(int reactions_id) {
			AppGameData.temporary.arcana_battle_container.arcana_objects[reactions_id].MoveAttackAnimation();
		}

		public void AvoidAnimation( int reactions_id ) {
			AppGameData.temporary.arcana_battle_container.arcana_objects[reactions_id].AvoidAnimation();
		}

		public void SetDieMatelial( int reactions_id , bool is_die ) {
			AppGameData.temporary.arcana_battle_container.arcana_objects[reactions_id].SetDieMatelial( is_die );
		}

		public void SetDie(int reactions_id, bool is_die) {
			AppGameData.temporary.arcana_battle_container.arcana_objects[reactions_id].Die( is_die );
		}

		public void SetAbnormalStatusInfomation(List< int > status, int use_arcana, int reaction_id){
			battle_.battle_info.SetAbnormalStatusInfomation(status ,use_arcana ,reaction_id);
		}

		public void ChangeSyncSkill( int reactions_id ,int add_skill_point ) {
			AppGameData.temporary.arcana_battle_container.arcana_objects[reactions_id].ChageSyncSkill( add_skill_point );
		}

		#region Ponコマンド
		public void DamagePop(int id, int fix_damage, bool buff_only_hit) {
			// Each shorter DamagePop overload passes false or 0 for the arguments it leaves out.
			battle_.damage_pop.CreatePop(id, fix_damage, buff_only_hit, false, false, 0, 0);
		}

		public void DamagePop(int id, int fix_damage, bool buff_only_hit, bool miss_only) {
			battle_.damage_pop.CreatePop(id, fix_damage, buff_only_hit, miss_only,false,0,0);
		}

		//	ガード値追加.
		public void DamagePop(int id, int fix_damage, bool buff_only_hit, bool miss_only, bool critical ,int guard) {
			battle_.damage_pop.CreatePop(id, fix_damage, buff_only_hit, miss_only, critical, guard, 0);
		}

		public void DamagePop(int id, int fix_damage, bool buff_only_hit, bool miss_only, bool critical, int guard, int barrier_damage) {
			battle_.damage_pop.CreatePop(id, fix_damage, buff_only_hit, miss_only, critical, guard, barrier_damage);
		}
		#endregion

		public void Survival( int id ) {
			battle_.Survival(id);
		}

		public void SetLoadBundle( string file_name ,string prefab_name ) {
			battle_.effect_manager.SetLoadBundle( file_name ,prefab_name );
		}

		public void Wait( float _waitsec ) {
			// Only records the time. LuaCoroutine sleeps after the current step returns, and
			// resets the value before the next step.
			waitsec = _waitsec;
		}

		public void SetLuaStatPending( bool _stat ) {
			// After this call, every LuaStat(bool) is ignored. No code here clears
			// luafunc_pending, so the lock lasts as long as this component does.
			luafunc = _stat;
			luafunc_pending = true;
		}
		
		public bool LuaStat(){
			return luafunc;
		}
		
		
		// luafunc_pendingがtrueならluafuncの切り替えをしない.
		// 演出中のLua切り替え(リトライ)に対応する.
		public void LuaStat( bool _stat ) {
			// The pending lock also stops LuaStat(false) on a Lua error from ending the loop.
			if( luafunc_pending ){
				return;
			}
			luafunc = _stat;
		}
		
		
		#region ロード作業
		private IEnumerator LoadEncryptTextData( string in_dir_path ,string filename,OnLoadEncryptTextDataCallback callback ,int skill_id ){
			
			// デバイス(Androidなど)特有の影響を避けるためにPath.Combineを直接使用し、正規化する
			string fullpath = Path.Combine( in_dir_path , filename );
			
			//	ディレクトリの文字列を正規化.
			fullpath = fullpath.Replace( @"\" , @"/" );
			// Reduces the path to its part from ArcanaBattle onward. For example,
			// dir/ArcanaBattle/skill/skill_005.lua becomes dir/\ArcanaBattle/skill/skill_005.lua,
			// and the last split piece is ArcanaBattle/skill/skill_005.lua.
			fullpath = fullpath.Replace( @"ArcanaBattle" , @"\ArcanaBattle" );
			var strs = fullpath.Split( '\\' );
			
			fullpath = strs[ strs.Length -1 ];	// 現在のPackフォーマットではインストール先への移行の文字列は必要ではない.
			
			var text = ResourceManager.GetDecryptCodeData( fullpath );
			// The callback is LuaFileLoad, which compiles the text under this skill id.
			callback( text ,skill_id );
			yield return true;
		}
		
		private bool GetResourceCode( string filename ,ref ResourceManager.ResourceCode code ){
			if( resource_code_list_.ContainsKey( filename ) ){
				code = resource_code_list_[ filename ];
				return true;
			}
			
			// EncryptTextDataが内部フォルダ名で登録されていないので.
			foreach( var key in resource_code_list_.Keys ){
				// When several keys contain the name, the first one in dictionary enumeration
				// order is used.
				if( key.Contains( filename ) ){
					code = resource_code_list_[ key ];
					return true;
				}
			}
			
			return false;
		}
		#endregion
		
		// Lua側にはBinderが直接見えない方が安全なので、カプセル化しましょう☆
		public CRI.BindModule binder{
			get{ return binder_; }
		}

		public IEnumerator LuaCoroutine( string Fnc ){
			LuaFunction lf = env.GetFunction( Fnc );
			if( lf == null ){
				yield return LuaResult[ 0 ];
			}
			
			// Each pass makes one call to Start plus the key, yields its first return value, and
			// then waits.
			while( luafunc ){
				waitsec = 0f;
				try{
					// The prophecy skip flag is checked before the call, after it, and after the
					// yield. Whichever check sees it stops the loop and any playing movie.
					if(AppGameData.temporary.arcana_battle_container.prophecy_skip){
						luafunc = false;
						prophecy_skip();
						break;
					}
					// Unity acts on the first return value when it is yielded, so a script can
					// return, for example, a WaitForSeconds to pause for it.
					LuaResult = lf.Call();
				}catch( LuaException e ){
					Debug.LogError(FormatException(e));
					LuaStat(false);
				}
				if(AppGameData.temporary.arcana_battle_container.prophecy_skip){
					luafunc = false;
					prophecy_skip();
					break;
				}
				yield return LuaResult[ 0 ];
				if(AppGameData.temporary.arcana_battle_container.prophecy_skip){
					luafunc = false;
					prophecy_skip();
					break;
				}
				// A step that never calls Wait sleeps for zero seconds and only yields a frame.
				yield return new WaitForSeconds( waitsec * timerate );
				
			}
		}

		private void prophecy_skip() {
			// Only a movie that is currently playing is stopped and hidden.
			if (battle_.movie_player_effect.status == CriManaPlayer.Status.Playing) {
				battle_.movie_player_effect.Stop();
				battle_.movie_player_effect.Hide(true);
			}
		}
		
		//	luaファイルを開く
		private void LuaFileLoad( string text ,int skill_id ){
			
			string skillid = SkillIDtoKeyName( skill_id );

			// Example for skill 5: "local coro =" becomes "function ReStart5()", a line break, and
			// then " coro =". This makes the coroutine global and rebuilt by that function, and
			// the next replacement adds an "end" after every "end)" to close the function.
			text = text.Replace( "local coro =", "function ReStart" + skillid + "()" + br +" coro =");
			text = text.Replace( "end)", "end)"+ br +"end"+ br );

			// Start becomes Start5 and SetLoadBundle becomes SetLoadBundle5, so scripts for many
			// skills can share one Lua state without overwriting each other.
			text = text.Replace( "function Start()", "function Start" + skillid + "()" );
			text = text.Replace( "function SetLoadBundle()", "function SetLoadBundle" + skillid + "()" );
			// The local skillname line is commented out and the Start/End debug logs that used it
			// are removed, along with the import lines.
			text = text.Replace( "local skillname", "--local skillname" );
			text = text.Replace( "Debug.Log( \"Start \" .. skillname )", string.Empty );
			text = text.Replace( "Debug.Log( \"End \" .. skillname )", string.Empty );
			text = text.Replace( "import ('System')", string.Empty );
			text = text.Replace( "import ('Assembly-CSharp')", string.Empty );

			// This is true whenever the call comes from LoadLuaFiletoString, which stores the
			// marker before loading.
			if( SkillFile.ContainsKey( skillid ) ){
				try{
					// The chunk is named after the key. A compile error is logged and not
					// rethrown, so the script's functions stay undefined and PlaySkill will log
					// that ReStart is missing.
					env.DoString( text , skillid );
					
				}catch(LuaException e){
					Debug.LogError(FormatException(e), this.gameObject);
				}
			}
		}
		
		//	----------------------------------------------------------------
		#region スキルIDごとのデータ作成処理
		/// <summary>
		/// スキルのLuaファイル取得処理<br />
		/// 主に策敵フェーズで使用します。
		/// </summary>
		/// <param name="data">スキルIDを取得するための対象の発動スキル</param>
		/// <returns></returns>
		public IEnumerator SetSkillFile( BattleArcanaData data ){
			// A missing enemy or entry, or one without skills, simply yields nothing.
			if (data == null) {
				yield break;
			}
			if (data.skill_data == null) {
				yield break;
			}
			if (data.skill_data.Count <= 0) {
				yield break;
			}
			// Unseen skills load one after another, each one finishing before the next begins.
			foreach( int skill_id in data.skill_data ){
				var skillId = SkillIDtoKeyName( skill_id );
				if( !SkillFile.ContainsKey( skillId ) ){
					// スキルロード
					yield return StartCoroutine( LoadLuaFiletoString( skill_id ) );
				}
			}
		}
		
		/// <summary>
		/// スキルファイルのセットアップ
		/// </summary>
		/// <param name="skill_id">スキルのID.[ 0 : 攻撃 ] [ -1 : ステータス変化 ] [ -2 : 最後の防衛 ] [ -3 : クラス攻撃 ] [ -4 : 生存 ] [ -5 : ファイアウォール ]</param>
		/// <returns></returns>
		public IEnumerator SetSkillData( int skill_id ) {
			var skillid = SkillIDtoKeyName( skill_id );
			if (!SkillFile.ContainsKey(skillid)) {
				// スキルロード
				yield return StartCoroutine(LoadLuaFiletoString(skill_id));
			}
		}
		
		/// <summary>
		/// skill_id単位のスキルファイルの読み込みを行います.
		/// </summary>
		/// <returns>The load Lua file.</returns>
		/// <param name="skill_id">スキルロードに使用するskill_id</param>
		public IEnumerator LoadLuaFiletoString( int skill_id ){
			var skillid = SkillIDtoKeyName( skill_id );
			// An id whose load has already started returns at once.
			if( SkillFile.ContainsKey( skillid ) ){
				yield break;
			}

			// 登録済み判定.
			SkillFile[ skillid ] = "__isLoad";
			// The fixed names for ids -1 to -5 have no placeholder, so string.Format leaves them
			// unchanged. Other ids fill the digits, e.g. 10002 becomes skill_10002.lua.
			SkillLuaFilePath = SkillIDtoLuaFileName( skill_id );
			string in_directory_path = CRI.BindModule.installTargetPath;

			//	luaファイルを文字列で読む.
			string lua_path = string.Format( SkillLuaFilePath, skill_id );
			IEnumerator load =  LoadEncryptTextData( in_directory_path, lua_path, LuaFileLoad, skill_id );
			yield return StartCoroutine( load );

			// Waits one more frame before the script's bundle setup runs.
			yield return true;
			
			// エフェクト名をロードする。
			SetEffectName( skill_id );
			text_load_count--;
		}
		
		private void SetEffectName( int skill_id ){
			//	ひとまずexstatus_effect_dataを見て全部事前ロードする.
			var skillid = SkillIDtoKeyName( skill_id );
			if( !SkillFile.ContainsKey( skillid ) ){
				// スキルロード
				StartCoroutine( SetSkillData( skill_id ) );
				Debug.Log( "SkillFile not Found " + skillid + " add now PreCompiled." );
			}
			var Execute = "SetLoadBundle" + skillid;
			// Calls the renamed SetLoadBundle function once, right after compilation.
			LuaFunction lf = env.GetFunction( Execute );
			// Luaファイル内の関数呼び出し
			lf.Call();
			
		}

		/// <summary>
		/// バトルで必要なスキルファイルをロードする
		/// </summary>
		/// <returns>The load Lua skill file.</returns>
		public IEnumerator PreLoadLuaSkillFile() {
			// Loads the enemy's skills first, then the skills of each entry in list order.
			yield return StartCoroutine( SetSkillFile( AppGameData.temporary.arcana_battle_container.battle_enemy ) );
			for ( int i = 0 ; i < AppGameData.temporary.arcana_battle_container.battle_arcana_entry_list.Count ; i++ ) {
				yield return StartCoroutine( SetSkillFile( AppGameData.temporary.arcana_battle_container.battle_arcana_entry_list[ i ] ) ) ;
			}
		}
		/// <summary>
		/// 予備と支援アルカナで必要なスキルファイルをロード
		/// </summary>
		/// <returns>The load Lua skill file of reserve support.</returns>
		public IEnumerator PreLoadLuaSkillFileOfReserveSupport() {
			// Loads the skills of the supporting entry, apart from the main battle preload.
			yield return StartCoroutine( SetSkillFile( AppGameData.temporary.arcana_battle_container.battle_support ) );
		}
		
		/// <summary>
		/// skill_idからスキルファイル取得
		/// </summary>
		/// <returns>The to lua file name.</returns>
		/// <param name="skill_id">Skill identifier.</param>
		private string SkillIDtoLuaFileName( int skill_id ){
			var skillloadpath = string.Empty;
			// Negative ids also take this branch, and the switch below replaces the path for ids
			// -1 to -5.
			if( skill_id < 10001){
				skillloadpath = SkillLuaFilePath_;
			}else{
				skillloadpath = PlayerSkillLuaFilePath_;
			}
			switch( skill_id ){
			case -1: // ステータス変化
				skillloadpath = "ArcanaBattle/skill/StatusAdmire.lua";
				break;
			case -2: // 最後の防衛
				skillloadpath = "ArcanaBattle/skill/AutoSelfRecover.lua";
				break;
			case -3: // クラス攻撃
				skillloadpath = "ArcanaBattle/skill/ClassmateAttack.lua";
				break;
			case -4: // 生存
				skillloadpath = "ArcanaBattle/skill/Survival.lua";
				break;
			case -5: // ファイアウォール
				skillloadpath = "ArcanaBattle/skill/SpecialSkill.lua";
				break;
			}
			return skillloadpath;
		}
		
		/// <summary>
		/// skill_idからスキルキーを取得
		/// </summary>
		/// <returns>The I dto key name.</returns>
		/// <param name="skill_id">Skill identifier.</param>
		private string SkillIDtoKeyName( int skill_id ){
			// The key is the id in decimal except for five special ids. It becomes the suffix of
			// the Lua function names, e.g. StartStatusAdmire or Start36.
			var keyname = skill_id.ToString();
			switch( skill_id ){
			case -1: // StatusAdmire
				keyname = "StatusAdmire";
				break;
			case -2: // AutoSelfRecover
				keyname = "AutoSelfRecover";
				break;
			case -3: // ClassmateAttack
				keyname = "ClassmateAttack";
				break;
			case -4: // Survival
				keyname = "Survival";
				break;
			case -5: // SpecialSkill
				keyname = "SpecialSkill";
				break;
			}
			return keyname;
		}
		
		/// <summary>
		/// Holds the values returned by the last Start call, and LuaCoroutine yields its first
		/// element.
		/// </summary>
		private object[] LuaResult = new object[]{};
		protected override void OnDestroy(){
			base.OnDestroy();
			// The binder and the Lua state are disposed before the collections are cleared and the
			// references set to null.
			binder_.Dispose();
			env.Dispose();
			SkillFile.Clear();
			LoadSkillId.Clear();
			// もし参照されていたらすぐ解放されるとは思うけれど
			// GOが這って残ってたので念のためオブジェクトなものは破棄しておきましょう☆
			binder_ = null;
			env = null;
			SkillFile = null;
			LoadSkillId = null;
			LuaResult = null;
		}
		
		#endregion
	}
}
