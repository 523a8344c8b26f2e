/*
 * Builds a radar chart of per-genre hit rates. CreateChart reads answer and prediction counts
 * through the nested Answercount and places one mesh vertex per genre at radius_length times that
 * genre's rate, then fills the shape as a fan of triangles around a center vertex. For each genre
 * it also spawns a pooled highlight sprite and a LineRenderer segment that traces the outline to
 * the next genre. SetAnswerCount then writes "answers/predictions" fractions under the genre
 * titles through the MyRecordLabel that CreateChart looks up, so it must run after CreateChart.
 */
using UnityEngine;
using System.Collections.Generic;
using Academy.Common;
using Academy.UI;

namespace Academy.MyRecord
{
	/// <summary>
	/// My record chart.
	/// </summary>
	public class MyRecordChart : PoolControllerBace
	{
        /// <summary>
        /// Genre the title.
        /// </summary>
        [SerializeField] private GameObject[] genre_title_;

        // <summary>
        /// Label_obj.
        /// </summary>
        [SerializeField] private UILabel label_obj_;

        /// <summary>
        /// Genre_number.
        /// </summary>
        [SerializeField] private int genre_number = 3;

        /// <summary>
        /// Radius_length.
        /// </summary>
        [SerializeField] private float radius_length = 200;

        /// <summary>
        /// Vertex_light.
        /// </summary>
        [SerializeField] private UISprite vertex_light_;

        /// <summary>
        /// The light.
        /// </summary>
        private UISprite light_;

        /// <summary>
        /// Texture.
        /// </summary>
        [SerializeField]
        UnityEngine.Texture texture_;

        /// <summary>
        /// Shader.
        /// </summary>
        [SerializeField]
        Shader shader_;

        /// <summary> The line_shader.</summary>
        [SerializeField]
        Shader line_shader_;

        /// <summary> The description label.</summary>
        [SerializeField] private UILabel description_label_;

        /// <summary>
        /// The chart_ que_depth.
        /// </summary>
        private int chart_Que_depth = 3030;


        /// <summary>
        /// Label.
        /// </summary>
        private MyRecordLabel label_;

        /// <summary>
        /// The mesh.
        /// </summary>
        private Mesh mesh_;

        /// <summary>
        /// Vertex length.
        /// </summary>
        float vertex_length;

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        public void CreateChart()
        {

            description_label_.text = GameTextBank.GameTextList.GetTable("MyRecord", "MY_RECORD_TEXT_09").text;
            PoolCreate("RadarChart", this.gameObject, false);
            mesh_ = new Mesh();
            // label_ is kept for SetAnswerCount, which gets a null reference if CreateChart has
            // not run first.
            label_ = label_obj_.GetComponent<MyRecordLabel>();
            Answercount count = new Answercount();
            // There is one vertex per genre plus a final center vertex at index genre_number. With
            // the default of 3 genres that is 4 vertices and 9 triangle indices, one triangle per
            // genre.
            Vector3[] vertices = new Vector3[genre_number + 1];
            Vector2[] uvs = new Vector2[genre_number + 1];
            int[] triangles = new int[genre_number * 3];
            count.Initialize();
            for (int i = 0; i < vertices.Length; i++)
            {

                // The last slot is the center of the fan. Its UV differs from the rim's, so the
                // fill blends from the texel at (0.3, 0.3) in the middle to the one at (0.5, 0.5)
                // at the edge.
                if (i == vertices.Length - 1)
                {
                    vertices[i] = new Vector3(0, 0, 0);
                    uvs[i] = new Vector2(0.3f, 0.3f);
                }
                else
                {
                    // A rate of 0 is raised to 0.1 so the point sits a little off the center
                    // instead of collapsing onto it; with radius 200 that gives a minimum distance
                    // of 20.
                    float length = count.AccuracyRate(i);
                    if (length <= 0)
                    {
                        length += 0.1f;
                    }
                    // The angle is i*360/genre_number degrees in radians, and x takes a negated
                    // sine, so genres go counterclockwise from straight up. With 3 genres, radius
                    // 200 and rate 0.5, i=0 gives (0, 100) and i=1 (120°) gives (-86.6, -50).
                    vertices[i] = new Vector3(Mathf.Sin(i * (360f / genre_number) * (Mathf.PI / 180)) * (-radius_length * length),
                                              Mathf.Cos(i * (360f / genre_number) * (Mathf.PI / 180)) * (radius_length * length));
                    uvs[i] = new Vector2(0.5f, 0.5f);
                    // The highlight sprite uses the same angle but lies vertex_length further out,
                    // at z -1.
                    CreateVertexLight(new Vector3(Mathf.Sin(i * (360f / genre_number) * (Mathf.PI / 180))
                                                  * (-(radius_length * length + vertex_length)),
                                                  Mathf.Cos(i * (360f / genre_number) * (Mathf.PI / 180))
                                                  * (radius_length * length + vertex_length), -1));
                    // Each genre gets a new GameObject and Material for its outline segment, so
                    // every CreateChart call adds genre_number more lines. The queue is 100 above
                    // the fill so the outline draws over it.
                    GameObject line_ = new GameObject("Line");
                    line_.transform.parent = this.transform;
                    line_.transform.localScale = Vector3.one;
                    line_.transform.localPosition = Vector3.zero;
                    LineRenderer line_renderer_ = line_.AddComponent<LineRenderer>();
                    line_renderer_.SetVertexCount(2);
                    line_renderer_.useWorldSpace = false;
                    line_renderer_.material = new Material(line_shader_);
                    line_renderer_.material.color = Color.white;
                    line_renderer_.material.renderQueue = chart_Que_depth + 100;
                    line_renderer_.SetWidth(0.004f, 0.004f);
                    line_renderer_.SetPosition(0, new Vector3(Mathf.Sin(i * (360f / genre_number) * (Mathf.PI / 180))
                                                              * (-(radius_length * length + vertex_length)),
                                                              Mathf.Cos(i * (360f / genre_number) * (Mathf.PI / 180))
                                                              * (radius_length * length + vertex_length), -1));
                    // The segment ends at the next genre's point. For the last genre it takes
                    // genre 0's rate to close the outline.
                    if (i != vertices.Length - 2)
                    {
                        length = count.AccuracyRate(i + 1);
                        if (length <= 0)
                        {
                            length += 0.1f;
                        }
                        line_renderer_.SetPosition(1, new Vector3(Mathf.Sin((i + 1) * (360f / genre_number) * (Mathf.PI / 180))
                                                                  * (-(radius_length * length + vertex_length)),
                                                                  Mathf.Cos((i + 1) * (360f / genre_number) * (Mathf.PI / 180))
                                                                  * (radius_length * length + vertex_length), -1));

                    }
                    else
                    {
                        length = count.AccuracyRate(0);
                        if (length <= 0)
                        {
                            length += 0.1f;
                        }
                        // Here i+1 equals genre_number, which is 360° and points the same way as
                        // genre 0's 0°, so only the rate index needed to wrap.
                        line_renderer_.SetPosition(1, new Vector3(Mathf.Sin((i + 1) * (360f / genre_number) * (Mathf.PI / 180))
                                                                  * (-(radius_length * length + vertex_length)),
                                                                  Mathf.Cos((i + 1) * (360f / genre_number) * (Mathf.PI / 180))
                                                                  * (radius_length * length + vertex_length), -1));

                    }

                }
            }
            // In this fan triangulation, triangle i is (i, center, i+1), and the last one wraps to
            // 0. For 3 genres the index list is 0,3,1, 1,3,2, 2,3,0.
            for (int i = 0; i < genre_number; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    switch (j)
                    {
                        case 0:
                            triangles[i * 3 + j] = i;
                            break;
                        case 1:
                            triangles[i * 3 + j] = genre_number;
                            break;
                        case 2:
                            if (i != genre_number - 1)
                            {
                                triangles[i * 3 + j] = i + 1;
                            }
                            else
                            {
                                triangles[i * 3 + j] = 0;
                            }
                            break;
                    }
                }

            }
            // Vertices are assigned before triangles because Unity checks triangle indices against
            // the current vertex array.
            mesh_.vertices = vertices;
            mesh_.uv = uvs;
            mesh_.triangles = triangles;
            mesh_.RecalculateNormals();
            mesh_.RecalculateBounds();
            GetComponent<MeshFilter>().sharedMesh = mesh_;
            GetComponent<MeshRenderer>().sharedMaterial = new Material(shader_);
            // The texture and queue are set through .material, which in Unity is this renderer's
            // own instance of the material.
            GetComponent<MeshRenderer>().material.mainTexture = texture_;
            GetComponent<MeshRenderer>().material.renderQueue = chart_Que_depth;


        }

        /// <summary>
        /// Creates the vertex light.
        /// </summary>
        public void CreateVertexLight(Vector3 pos)
        {
            light_ = vertex_light_.GetComponent<UISprite>();
            // This registers vertex_light_ as a pooled prefab and spawns a new instance on every
            // call, so each genre gets its own sprite.
            PrefabPoolCreate(new PathologicalGames.PrefabPool(vertex_light_.transform));
            light_ = PoolObjectCreate(vertex_light_.transform).GetComponent<UISprite>();
            light_.enabled = true;
            // pos already carries z -1, so the sprite ends up at z -2, in front of the outline at
            // z -1.
            light_.transform.localPosition = pos + new Vector3(0, 0, -1);
            light_.transform.localScale = Vector3.one;
            light_.depth = 10;
            light_.material.renderQueue = chart_Que_depth;
        }

        /// <summary>
        /// Sets the answer count.
        /// </summary>
        public void SetAnswerCount()
        {
            // A fresh Answercount re-reads user info, so the fractions reflect the data at call
            // time.
            Answercount count = new Answercount();
            count.Initialize();
            for (int i = 0; i < genre_title_.Length; i++)
            {
                // Index i must stay below 8, the number of entries Initialize adds, so
                // genre_title_ should hold at most eight titles in the same genre order.
                label_.CreateFraction(genre_title_[i], 21, count.answer_count[i], count.prophecy_count[i], new Vector3(0, -40));
            }
        }
        /// <summary>
        /// 百分率式.
        /// </summary>
        public class Answercount
        {
            /// <summary> The prophecy_count.</summary>
            public List<int> prophecy_count = new List<int>();
            /// <summary> The answer_count.</summary>
            public List<int> answer_count = new List<int>();

            /// <summary> The user_info_data.</summary>
            private Common.UserParameter.UserInfoData user_info_data = GameSystem.user.user_info;

            /// <summary>
            /// Initialize this instance.
            /// </summary>
            public void Initialize()
            {
                // Each genre array holds the answer count at [0] and the prophecy count at [1].
                // The list order here is the chart's axis order. Calling Initialize twice appends
                // a second set after the first eight.
                answer_count.Add(user_info_data.currentEvents[0]);
                answer_count.Add(user_info_data.politics[0]);
                answer_count.Add(user_info_data.gourmet[0]);
                answer_count.Add(user_info_data.non[0]);
                answer_count.Add(user_info_data.hobby[0]);
                answer_count.Add(user_info_data.sport[0]);
                answer_count.Add(user_info_data.Entertainment[0]);
                answer_count.Add(user_info_data.anime[0]);
                prophecy_count.Add(user_info_data.currentEvents[1]);
                prophecy_count.Add(user_info_data.politics[1]);
                prophecy_count.Add(user_info_data.gourmet[1]);
                prophecy_count.Add(user_info_data.non[1]);
                prophecy_count.Add(user_info_data.hobby[1]);
                prophecy_count.Add(user_info_data.sport[1]);
                prophecy_count.Add(user_info_data.Entertainment[1]);
                prophecy_count.Add(user_info_data.anime[1]);
            }

            /// <summary>
            /// 各ジャンルの的中率を計算.
            /// </summary>
            /// <returns>The rate.</returns>
            /// <param name="index">Index.</param>
            public float AccuracyRate(int index)
            {
                // With no predictions this returns 0 rather than dividing by zero, which for
                // floats gives NaN or infinity. Otherwise, 3 answers over 12 predictions gives
                // 0.25.
                if (prophecy_count[index] == 0)
                {
                    return 0;
                }

                return (float)answer_count[index] / (float)prophecy_count[index];

            }
        }

    }
}
