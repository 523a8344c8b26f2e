/*
 * Reply listing finished tutorial ids; TutorialFinishedAPI hands tutorialIdAry to the tutorial
 * controller.
 */
using System.Collections.Generic;
using LitJson;
using Academy;
using static Academy.GameSystem;
using Academy.GameData;

namespace API
{
	public class TutorialFinishList : BaseAPIResponse
	{		
		// - チュートリアルで実施してきた項目の完了情報（チュートリアルID指定）
		public List<int> tutorialIdAry;
	}
}
