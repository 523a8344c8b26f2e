using System.Collections.Generic; //Listクラスを使うのに必要
using UnityEngine;

namespace API
{
    /// <summary>
    /// Equiped title.
    /// </summary>
	public class TitleData : BaseAPIRequest
	{	// POST data to UpdateTitleAPI.cs //
        /// <summary>
        /// -1 marks an empty slot and is converted to 0 when sent.
        /// </summary>
        public List<int> title = new List<int>(); //付与されている最大４つのタイトル
        public List<int> equip = new List<int>(); //装備しているタイトル
        /// <summary>
        /// Defaults to -1; a value of 1 clears the mute.
        /// </summary>
        public int mufflerFlag = -1;//ミュート Clear = 1
    }
}
