/*
 * Forwards playback calls to a ManaMoviePlayer and controls the UIPanel that shows it. SetPlayer
 * swaps the player that every later call reaches.
 */
namespace Academy {
	using UnityEngine;
	using UnityEngine.SceneManagement;

	using CRI;

	public class MoviePlayer : MonoBehaviour {
		[SerializeField]
		private UIPanel panel_ = null;
		[SerializeField]
		private ManaMoviePlayer player_ = null;
		
		/// <summary>
		/// status and isPause are read through player_, so a player must be assigned.
		/// </summary>
		public CriManaPlayer.Status status{ get{ return player_.status; } }
		public bool isPause{ get{ return player_.isPause; } }

		public void SetPanelDepth( int depth ){
			panel_.depth = depth;
		}

		public void SetPanelSortOrder( int sortorder ) {
			panel_.sortingOrder = sortorder;
		}

		public void Hide( bool hide ){
			// Disables the panel only; playback itself is not stopped.
			panel_.enabled = !hide;
		}

		public void SetPlayer( ManaMoviePlayer player ){
			player_ = player;
		}

		public bool SetFile( CriFsBinder binder , string file_path ,CriManaPlayer.SetMode mode = CriManaPlayer.SetMode.New ){
			// Returns the player's own result.
			return player_.SetFile( binder ,file_path ,mode );
		}
		public void Prepare(){ player_.Prepare(); }
		public void Prepare( bool loop ){ player_.Prepare( loop ); }

		public void SetPrepare(){ player_.SetPrepare(); }
		public void SetLoop( bool loop ){ player_.SetLoop( loop ); }
		public void Play(){ player_.Play(); }
		public void Stop(){ player_.Stop(); }
		public void SetSpeed( float speed = 1.0f ){ player_.SetSpeed( speed ); }
		public void SetScreenDepth( int depth ){ player_.SetScreenDepth( depth ); }
		public void SetReverse( bool height, bool width ){ player_.SetReverse( height, width ); }
		public void SetScreenSize( int height, int width ){ player_.SetScreenSize( height, width ); }
		//--------------------------------------------------------------
		public void Refresh(){
			// Refresh and PanelEnable skip a missing panel, while the other panel setters assume
			// one is assigned.
			if ( panel_ != null ) {
				panel_.Refresh();
			}
		}
		public void PanelEnable( bool _enable ){
			if ( panel_ != null ) {
				panel_.enabled = _enable;
			}
		}

		private void OnDestroy() {
			// Drops the references only; the player is neither stopped nor destroyed here.
			panel_ = null;
			player_ = null;
		}
	}
}
