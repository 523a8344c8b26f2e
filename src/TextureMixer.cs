/*
 * Stacks layer textures into one ARGB32 texture and shows it on the attached UITexture. The layers
 * are drawn in the order given by list, and each pixel is composited with AlphaBlend. With
 * depth_tex set, each layer also supplies a depth texture. Per pixel, the layer whose depth
 * grayscale is greater or equal is then drawn in front, and a combined depth map is built.
 * Compositing runs in OnEnable and the textures are destroyed in OnDisable, so every enable
 * rebuilds from a transparent start.
 */
using UnityEngine;

public class TextureMixer : MonoBehaviour
{
	public TexSet[] tex_list;
	/// <summary>
	/// The loop reads list[i] for each index of tex_list, so list needs at least as many entries as
	/// tex_list.
	/// </summary>
	public int[] list;
	/// <summary>
	/// When depth_tex is also set, this shows the combined depth map instead of the colour result.
	/// </summary>
	public bool depth_render;
	public bool depth_tex;

	private Texture2D tex;
	private Texture2D depth_map;
	private UITexture uiTex;	
	
	public int tex_size_x = 630;
	public int tex_size_y = 1024;
	
	public bool alpha_black = true;
	
	//uiTexのpivotは一番左下である必要があります!
	private void Awake(){
		uiTex = GetComponent<UITexture>();
	}
	
	
	
	private void OnEnable(){
			Color[,] texture = new Color[tex_size_x,tex_size_y];
			
			if(tex == null)
			{
				tex = new Texture2D(tex_size_x, tex_size_y, TextureFormat.ARGB32,false);
				if(depth_tex){
					depth_map = new Texture2D(tex_size_x, tex_size_y, TextureFormat.RGBAHalf,false);
				}
				Color mask = new Color(0f, 0f, 0f, 0f);
				for(int i=0;i<tex_size_x;i++)
				{
					for(int j=0;j<tex_size_y;j++)
					{
						tex.SetPixel(i, j, mask);
						if(depth_tex){
							depth_map.SetPixel(i, j, Color.black);
						}
						texture[i,j] = mask;
					}
				}
			}
			// Per pixel, this carries the colour of the last layer that won the depth test across
			// all layers.
			Color[] stock = new Color[tex.GetPixels().Length];
			
			for(int i=0; i < tex_list.Length; i++)
			{
				Color[] mix_tex = new Color[tex.GetPixels().Length];
				if(depth_tex){
					Color[] mix_depth_tex = new Color[depth_map.GetPixels().Length];
					// GetPixels returns copies, so the blend results take effect only through the
					// SetPixels and Apply calls that follow.
					BlendTex(tex.GetPixels(),tex_list[list[i]].texture.GetPixels(),depth_map.GetPixels(),tex_list[list[i]].depth.GetPixels()
					         ,ref mix_tex,ref mix_depth_tex, ref stock, alpha_black);
					depth_map.SetPixels(mix_depth_tex);
					depth_map.Apply();
				}
				else{
					BlendTex(tex.GetPixels(),tex_list[list[i]].texture.GetPixels(),ref mix_tex);
				}
				
				tex.SetPixels(mix_tex);
				tex.Apply();
			}
			
			if(!depth_tex || !depth_render){
				uiTex.mainTexture = tex;
			}
			else{
				uiTex.mainTexture = depth_map;
			}
			
			uiTex.MakePixelPerfect();
	}
	
	private void OnDisable(){
		if(depth_tex){
			DestroyImmediate(depth_map);
		}
		DestroyImmediate(tex);
	}
	
	/// <summary>
	/// The result parameters are pointed at the src and src_d arrays, so blending writes in place
	/// into the input copies. When alpha_black is set, a transparent depth pixel becomes black
	/// (grayscale 0, farthest back) and every other depth pixel is made opaque.
	/// </summary>
	public static void BlendTex(Color[] src, Color[] dst
	                            , Color[] src_d, Color[] dst_d
	                            , ref Color[] src_result
	                            , ref Color[] depth_result
	                            , ref Color[] temp
	                            , bool alpha_black
	                            )
	{
		src_result = src;
		depth_result = src_d;
		
		for(int i=0;i<Mathf.Min(src.Length,dst.Length);i++)
		{
			if(alpha_black){
				if(dst_d[i].a == 0f){
					dst_d[i] = Color.black;
				}
				else{
					Color tmp2 = dst_d[i];
					tmp2.a = 1f;
					dst_d[i] = tmp2;
				}
			}
			
			// A transparent layer pixel leaves the current pixel unchanged.
			if(dst[i].a == 0)
			{
				src_result[i] =  src[i];
			}
			else
			{
				// A tie in depth goes to the later layer. The winner's depth is written as opaque
				// and its colour is recorded in temp.
				if(dst_d[i].grayscale >= src_d[i].grayscale)
				{
					src_result[i] = AlphaBlend(src[i],dst[i]);
					Color wq = dst_d[i];
					wq.a = 1f;
					depth_result[i] = wq;
					temp[i] = dst[i];
				}
				else if(src[i].a == 1 )
				{
					if(temp[i].a == 1)
					{
						src_result[i] = src[i];
					}
					else
					{
						src_result[i].a =  1f * temp[i].a + dst[i].a * (1f - temp[i].a) ;
						src_result[i].r =  (temp[i].r * temp[i].a + (1f - temp[i].a)) * dst[i].a * dst[i].r / src_result[i].a;
						src_result[i].g =  (temp[i].g * temp[i].a + (1f - temp[i].a)) * dst[i].a * dst[i].g / src_result[i].a;
						src_result[i].b =  (temp[i].b * temp[i].a + (1f - temp[i].a)) * dst[i].a * dst[i].b / src_result[i].a;
	
						
						if(src_result[i].a < 1)
						{
							src_result[i] = AlphaBlend(src[i], src_result[i]);
						}
					}
				}
				else
				{
					// The layer lost the depth test, and the existing pixel is not opaque. The
					// layer is still composited on top of it.
					src_result[i] = AlphaBlend(src[i],dst[i]);
				}
			}
		}
	}
	
	
	/// <summary>
	/// Every layer pixel that is not transparent is composited over the current pixel.
	/// </summary>
	public static void BlendTex(Color[] src, Color[] dst, ref Color[] src_result)
	{
		src_result = src;
		for(int i=0;i<Mathf.Min(src.Length,dst.Length);i++)
		{
			if(dst[i].a == 0)
			{
				src_result[i] =  src[i];
			}
			else
			{
				src_result[i] = AlphaBlend(src[i],dst[i]);
			}
		}
	}
	
	public static Color AlphaBlend(Color src, Color dst)
	{
		Color result = new Color(0f,0f,0f,0f);
		
		// This is "over" compositing with dst on top. Opaque red under half-alpha blue gives alpha
		// 1 and (0.5, 0, 0.5). Both callers skip dst alpha 0, so A_out is at least dst.a and above
		// zero.
		result.a =  1f * dst.a + src.a * (1f - dst.a) ;
		result.r =  _AlphaBlend(src.r,src.a,dst.r,dst.a,result.a);
		result.g =  _AlphaBlend(src.g,src.a,dst.g,dst.a,result.a);
		result.b =  _AlphaBlend(src.b,src.a,dst.b,dst.a,result.a);
		
		return result;
	}
	
	private static float _AlphaBlend(float C_src,float A_src,float C_dst,float A_dst,float A_out)
	{
		return ((C_dst * A_dst + (1f - A_dst) * A_src * C_src)/A_out);
	}
}

[System.Serializable]
public class TexSet
{
	public Texture2D texture;
	public Texture2D depth;
	public bool isblend = true;
}
