/*
 * Picks which summon badge the launcher shows, from the user's item counts and the costs reported
 * by the user info API.
 */
using UnityEngine;
using Academy.Common;

namespace Academy {
	namespace Launcher {
		public class SummonLauncherButton : MonoBehaviour {
			[SerializeField]
			private GameObject moon_badge_obj_;
			[SerializeField]
			private GameObject ticket_badge_obj_;
			[SerializeField]
			private BadgeNum amethyst_badg_;

			public void SummonBadgeSet(API.UserInfoDataList user_info_data) {
				// Having enough tickets shows the ticket badge first; otherwise enough moon shards
				// shows the moon badge. The amethyst badge is hidden in every branch.
				if (GameSystem.user.item_data.summon_ticket >= user_info_data.ticketNormalGacha) {
					moon_badge_obj_.SetActive(false);
					ticket_badge_obj_.SetActive(true);
					amethyst_badg_.BadgeActiveSet(false);
				} else if (GameSystem.user.item_data.moon_shard >= user_info_data.moonFragmentArtemisGacha) {
					moon_badge_obj_.SetActive(true);
					ticket_badge_obj_.SetActive(false);
					amethyst_badg_.BadgeActiveSet(false);
				} else {
					moon_badge_obj_.SetActive(false);
					ticket_badge_obj_.SetActive(false);
					amethyst_badg_.BadgeActiveSet(false);
				}
			}
		}
	}
}
