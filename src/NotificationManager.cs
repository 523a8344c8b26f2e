/*
 * Component whose Push coroutine registers a device token through API.NCMBRegistAPI.
 */
using UnityEngine;

public class NotificationManager :MonoBehaviour
{
    void Start()
    {
        
    }

    public void LocalNotification(string msg, double set_second_time)
    {
    }

    void Update()
    {
        
    }

    bool tokenSent;

    /// <summary>
    /// Waits for the POST to finish. tokenSent becomes true only when the response code is 0 and is
    /// otherwise left unchanged.
    /// </summary>
    System.Collections.IEnumerator Push(string deviceToken)
    {
        API.NCMBRegistAPI api = new API.NCMBRegistAPI(this);
        API.NCMBRegistAPI.PostParam post = new API.NCMBRegistAPI.PostParam();

        post.ncmbId = deviceToken;

        api.SetPostParam(post);
        yield return StartCoroutine(api.RequestToPost());

        int ret_code = api.data.code;
        if (ret_code != 0)
        {
            yield break;
        }
        tokenSent = true;
    }
}
