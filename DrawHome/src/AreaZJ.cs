/*
 * Draws four separate squares of side Width, one in each corner of a Size rectangle in the x-z
 * plane, as a single mesh with a collider. Changing Width or Size rebuilds the mesh. Start only
 * sets up the material, layer and tag, so nothing is drawn until one of them is set.
 * SetMainTextureScale and each redraw push the texture scale and size into _ZhuanFeng.
 */
using UnityEngine;

public class AreaZJ : AreaEntity {
	/// <summary>
	/// Each group of six indices is one square, split into two triangles over four of the sixteen
	/// vertices.
	/// </summary>
	private int[] m_triangles = { 
		0,1,2,	2,	3,	0,
		4,5,6,	6,	7,	4,
		8,9,10,	10,	11,	8,
		12,13,14,14,15,12};
	/// <summary>
	/// Used directly as a length in the same units as Size.
	/// </summary>
	private float width = 200;
	private Vector2 _size = Vector2.one;
	
	public float Width
	{
		set{
			if(width!=value){
				width = value;
				DrawMesh();
			}
		}
		get{
			return width;
		}
	}
	
	public Vector2 Size
	{
		set{
			if(_size != value){
				_size = value;
				DrawMesh();
			}
		}
		get{ return _size;}
	}
	
	// Use this for initialization
	void Start () {
		Material _mat = new Material(Shader.Find("MyShader/AreaZhuan"));
		_mat.color = DefaultColor;
		_mat.name = "R0";
		_mat.SetFloat("_OpenZF",0);
		GetComponent<MeshRenderer>().material = _mat;
		this.gameObject.layer = LayerMask.NameToLayer("House");
		this.gameObject.tag = "area";
		
	}

	void DrawMesh(){
		Vector3[] m_vertices = new Vector3[16];
		
		float r = Width;
		
		// With Size (2,2) and Width 0.2, square 0 spans x from -1 to -0.8 and z from 0.8 to 1; the
		// other three squares mirror it across the axes.
		m_vertices[0] = new Vector3(-Size.x * 0.5f, 0, Size.y * 0.5f);
		m_vertices[1] = new Vector3(-(Size.x * 0.5f-r), 0, Size.y * 0.5f);
		m_vertices[2] = new Vector3(-(Size.x * 0.5f-r), 0, Size.y * 0.5f-r);
		m_vertices[3] = new Vector3(-Size.x * 0.5f, 0, Size.y * 0.5f-r);
		
		m_vertices[4] = new Vector3(Size.x * 0.5f-r, 0, Size.y * 0.5f);
		m_vertices[5] = new Vector3(Size.x * 0.5f, 0, Size.y * 0.5f);
		m_vertices[6] = new Vector3(Size.x * 0.5f, 0, Size.y * 0.5f-r);
		m_vertices[7] = new Vector3(Size.x * 0.5f-r, 0, Size.y * 0.5f-r);
		
		m_vertices[8] = new Vector3(Size.x * 0.5f-r, 0, -(Size.y * 0.5f-r));
		m_vertices[9] = new Vector3(Size.x * 0.5f, 0, -(Size.y * 0.5f-r));
		m_vertices[10] = new Vector3(Size.x * 0.5f, 0, -Size.y * 0.5f);
		m_vertices[11] = new Vector3(Size.x * 0.5f-r, 0, -Size.y * 0.5f);
		
		m_vertices[12] = new Vector3(-Size.x * 0.5f, 0, -(Size.y * 0.5f-r));
		m_vertices[13] = new Vector3(-(Size.x * 0.5f-r), 0,-(Size.y * 0.5f-r));
		m_vertices[14] = new Vector3(-(Size.x * 0.5f-r), 0, -Size.y * 0.5f);
		m_vertices[15] = new Vector3(-Size.x * 0.5f, 0, -Size.y * 0.5f);
		
		Mesh _mesh = new Mesh();
		// Each square maps UVs from 0 to r, so the texture tiles by the square's size.
		Vector2[] _uvs = new Vector2[]{			
			new Vector2(r, r),new Vector2(r, 0),
			new Vector2(0, 0), new Vector2(0, r),
			new Vector2(0, r), new Vector2(r, r),
			new Vector2(r, 0), new Vector2(0, 0),
			new Vector2(0, 0), new Vector2(0, r),
			new Vector2(r , r), new Vector2(r, 0),
			new Vector2(r, 0), new Vector2(0, 0),
			new Vector2(0, r), new Vector2(r , r)
		};
		_mesh.Clear();
		_mesh.vertices = m_vertices;
		_mesh.uv = _uvs;
		_mesh.triangles = m_triangles;
		_mesh.RecalculateNormals();
		
		Destroy(GetComponent<MeshFilter>().sharedMesh);
		GetComponent<MeshFilter>().mesh = _mesh;
		GetComponent<MeshCollider>().sharedMesh = _mesh;
		
		GetComponent<MeshRenderer>().material.SetVector("_ZhuanFeng",new Vector4(DefaultTextureScale.x*ZFScale.x,DefaultTextureScale.y*ZFScale.y,Size.x,Size.y));
	}
	
	public override void SetMainTextureScale(Vector2 scale,float OpenZF,Vector2 zfScale){
		DefaultTextureScale = new Vector2(1000/scale.x,1000/scale.y);
		
		ZFScale = zfScale;
		// Writes 0 to _OpenZF whatever OpenZF is passed.
		GetComponent<MeshRenderer>().material.SetFloat("_OpenZF",0);
		GetComponent<MeshRenderer>().material.SetVector("_ZhuanFeng",new Vector4(DefaultTextureScale.x*ZFScale.x,DefaultTextureScale.y*ZFScale.y,Size.x,Size.y));
	}
}
