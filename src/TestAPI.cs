/*
 * A test MonoBehaviour. Its Start coroutine builds a PredictionListAPI bound to this component and
 * yields on RequestToPost, so Start finishes only after that request has run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using API;
using Academy;
using LitJson;
using System;

public class TestAPI : MonoBehaviour
{

    public TextAsset text;
    public PredictionTestList data;
    public API.PredictionData.FriendData[] friend_data_list;

    public List<PredictionTestList> data_list;
    public List<OdsList> ods_list;

    /// <summary>
    /// Marked serializable so Unity shows each nested index list in the inspector.
    /// </summary>
    [System.Serializable]
    public class IndexList
    {
        public List<int> index;
    }
    public List<IndexList> list_index;

    void Awake()
    {
    }
    IEnumerator Start()
    {

        PredictionListAPI api = new PredictionListAPI(this);

        yield return StartCoroutine(api.RequestToPost());


    }

    void Update()
    {

    }
}
