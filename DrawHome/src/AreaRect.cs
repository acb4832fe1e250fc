/*
 * Draws a flat rectangular frame in the x-z plane, an outer rectangle of Size with a band of Width
 * inside it, and rebuilds it whenever either value changes. It also passes the texture scale and
 * size to the material's _ZhuanFeng vector.
 */
using UnityEngine;

public class AreaRect : AreaEntity {
	/// <summary>
	/// Eight triangles, two per side, join outer corners 0-3 to the matching inner corners 4-7.
	/// </summary>
	private int[] m_triangles = {
		0, 1,4,
		1, 5,4,
		
		1, 2, 5,
		2, 6, 5,
		
		2, 3, 6,
		3, 7, 6,

		3, 0, 7,
		0, 4, 7					
	};
	private Vector2 _size = Vector2.one;
	private float _width = 0.1f;
	public Vector3[] m_vertices = new Vector3[8];	
	
	public Vector2 Size{
		set{
			if(_size != value){
				_size = value;
				DrawMesh();
			}
		}
		get{ return _size;}
	}
	
	public float Width {
		set{if(_width != value){
					_width = value;
					DrawMesh();
			}
		}
		get{return _width;}
	}
	void Start () {
		 Material _mat = new Material(Shader.Find("MyShader/AreaZhuan"));
	 	_mat.color = DefaultColor;
		_mat.name = "AreaRect";
		_mat.SetFloat("_Area",1);
		GetComponent<MeshRenderer>().material = _mat;
		this.gameObject.layer = LayerMask.NameToLayer("House");
		this.gameObject.tag = "area";
		DrawMesh();
	}

	void DrawMesh(){
		
		// Outer corners run clockwise seen from above, starting at (-x, +z). The inner ones are
		// inset by Width, so Size (2,1) with Width 0.1 puts corner 4 at (-0.9, 0, 0.4).
		m_vertices[0] = new Vector3(-Size.x * 0.5f, 0, Size.y * 0.5f);
		m_vertices[1] = new Vector3( Size.x * 0.5f, 0, Size.y * 0.5f);
		m_vertices[2] = new Vector3( Size.x * 0.5f, 0, -Size.y * 0.5f);
		m_vertices[3] = new Vector3(-Size.x * 0.5f, 0, -Size.y * 0.5f);
		
		m_vertices[4] = new Vector3(-Size.x * 0.5f + Width, 0, Size.y * 0.5f - Width);
		m_vertices[5] = new Vector3(Size.x * 0.5f - Width, 0, Size.y * 0.5f - Width);
		m_vertices[6] = new Vector3(Size.x * 0.5f - Width, 0, -Size.y * 0.5f + Width);
		m_vertices[7] = new Vector3(-Size.x * 0.5f + Width, 0, -Size.y * 0.5f + Width);
		
		Mesh _mesh = new Mesh();
		// UVs use the same units as the positions, so the texture tiles by real size.
		Vector2[] _uvs = new Vector2[]{			
			new Vector2(0 , Size.y),new Vector2(Size.x, Size.y),
			new Vector2(Size.x, 0), new Vector2(0, 0),
			new Vector2(Width, Size.y - Width), new Vector2( Size.x - Width, Size.y - Width),
			new Vector2(Size.x - Width, Width), new Vector2(Width, Width)
		};
		_mesh.Clear();
		_mesh.vertices = m_vertices;
		_mesh.uv = _uvs;
		_mesh.triangles = m_triangles;
		_mesh.RecalculateNormals();
		
		// A fresh Mesh is made on every redraw, so the previous one is destroyed before the new
		// one is assigned.
		Destroy(GetComponent<MeshFilter>().sharedMesh);
		GetComponent<MeshFilter>().mesh = _mesh;
		GetComponent<MeshCollider>().sharedMesh = _mesh;
		
		GetComponent<MeshRenderer>().material.SetVector("_ZhuanFeng",new Vector4(DefaultTextureScale.x*ZFScale.x,DefaultTextureScale.y*ZFScale.y,Size.x,Size.y));
	}
	
	public override void SetMainTextureScale(Vector2 scale,float OpenZF,Vector2 zfScale){
		// A scale of 500 gives 1000/500 = 2; its product with zfScale goes into _ZhuanFeng
		// together with Size.
		DefaultTextureScale = new Vector2(1000/scale.x,1000/scale.y);
		ZFScale = zfScale;
		GetComponent<MeshRenderer>().material.SetFloat("_OpenZF",OpenZF);
		GetComponent<MeshRenderer>().material.SetVector("_ZhuanFeng",new Vector4(DefaultTextureScale.x*ZFScale.x,DefaultTextureScale.y*ZFScale.y,Size.x,Size.y));
	}
}
