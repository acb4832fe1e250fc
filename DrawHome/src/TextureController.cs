/*
 * Lets the user apply the currently selected texture to clicked house surfaces and drag or rotate
 * it across them, with single-step undo and redo. SetSelectTexture stores the chosen texture and,
 * for public products, prepares the convention material or its render texture. Update reads the
 * left mouse button: a press selects, rotates or paints the object under the cursor, a hold drags
 * a texture offset or highlights drop targets, and a release resets the drag state. SetNewTex
 * builds each paving from the active paving type, records a signature per object name, and
 * snapshots the material before and after into ProZhuan and NextZhuan for UndoModePaving and
 * ReductionModePaving.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TextureController : MonoBehaviour {
	public PavingMethod PavingType;
	public string SelectTextureName = string.Empty;
	public Texture2D SelectTexture;
	public int width;
	public int height;
	public float speed = 2f;
	private Ray ray;
	private RaycastHit hit;
	/// <summary>
	/// Set in Awake, so it refers to the most recently awakened instance.
	/// </summary>
	public static TextureController UserTexture;
	[NonSerialized]
	public bool IsMove;
	[NonSerialized]
	public bool IsRotate;
	/// <summary>
	/// Running texture offset built up during a wall drag; reset to zero on mouse release.
	/// </summary>
	private float offsetX;
	private float offsetY;
	private string TexName;
	private Vector2 offset;
	public ProductModel PM;
	private static Dictionary<string,int> sl;
	/// <summary>
	/// Maps an object name to the signature string of its last paving; SetNewTex skips a repaint
	/// when the new signature matches, and each snapshot copies the entry.
	/// </summary>
	private Dictionary<string,string> PavingProperties = new Dictionary<string, string>();
	public object ProZhuan;
	public object NextZhuan;
	/// <summary>
	/// Vector3.zero here means no drag start has been recorded yet; the first held frame stores a
	/// point and later frames measure against it.
	/// </summary>
	private Vector3 OldMovePosition = Vector3.zero;
	private Vector2 OldMoveScreenPosition = Vector2.zero;
	private Vector2 oldMainTextureOffset;
	private Vector3 MoveGOPosition;
	/// <summary>
	/// The object picked on mouse down, or the object highlighted during a product drag;
	/// ResetGOColor clears it.
	/// </summary>
	public GameObject MoveGO;

	void Awake ()
	{
		// Other controllers reach this component through this static, so it must run before any of
		// them use it.
		UserTexture = this;
	}

	void OnDestroy ()
	{
		SelectTexture = null;
		ProZhuan = null;
		NextZhuan = null;
	}

	//删除添加的属性
	public void RemovePavingPropertie (List<string> modeNames)
	{
		// Names that have no entry are skipped, so passing unknown or repeated names is harmless.
		for (int i = 0; i < modeNames.Count; i++) {
			if (PavingProperties.ContainsKey (modeNames [i])) {
				PavingProperties.Remove (modeNames [i]);
			}
		}
	}
	//获取单个铺贴属性
	public string GetPavingPropertie (string key)
	{
		// Returns null instead of throwing when the name has no entry.
		if (PavingProperties.ContainsKey (key)) {
			return PavingProperties [key];
		} else {
			return null;
		}
	}
	//添加铺贴属性
	public void AddPavingPropertie (string key, string pvalue)
	{
		// Acts as an upsert: an existing key is overwritten and a new key is added.
		if (PavingProperties.ContainsKey (key)) {
			PavingProperties [key] = pvalue;
		} else {
			PavingProperties.Add (key, pvalue);	
		}
	}

	//设置选中的贴图
	public void SetSelectTexture (Texture2D Tex, int w, int h)
	{
		// Turns the Quanjing toggle off; Update ignores clicks while it is on.
		UIController.UIObject.QuanjingBtn.isOn = false;
		// Dropping this reference before UnloadUnusedAssets lets the previous texture be unloaded
		// if nothing else holds it.
		SelectTexture = null;
		Resources.UnloadUnusedAssets ();
		SelectTexture = Tex;
		// Renames the passed texture itself, so SelectTextureName must be set before this call.
		SelectTexture.name = SelectTextureName;	
		if (LoadProduct.LoadProductObject.ProductType == "public") {
			// The cg01 mode takes a mip-mapped copy of the texture directly; every other mode
			// renders through the convention camera instead.
			if (ConventionController.UserConvention.CvMode.name == "cg01") {
				ConventionController.UserConvention.ConventionTexture = ImageTool.ApplyTextureOfMips (Tex);
				ConventionController.UserConvention.ConventionTexture.name = "常规铺贴@cg01@" + SelectTextureName;
				width = w;
				height = h;
			} else {
				// The render texture is rebuilt only when none exists or the tile size changed, so
				// picking another tile of the same size reuses it.
				if (PublicModeClass.UserMode.ConventionCamera.GetComponent<Camera> ().targetTexture == null || width != w || height != h) {
					width = w;
					height = h;
					CreatConventionRTexture ();//创建纹理
				}
			}
			ConventionController.UserConvention.setModeTexture ();
		}
		
	}

	public void CreatConventionRTexture ()
	{
		// Screen heights above 768 take the larger size branch, which also applies the convention
		// width and height scales.
		float scale = (float)Screen.height / 768f;
		// The old render texture is only read back into copies, so it is freed before it is replaced.
		Destroy (PublicModeClass.UserMode.ConventionCamera.GetComponent<Camera> ().targetTexture);
		if (scale > 1) {
			// Example: width 1200, height 800 and both scales 1 give 600 and 400; the larger side
			// wins, so the target becomes 600 by 600.
			int w = Mathf.FloorToInt ((float)width * ConventionController.UserConvention.WidthScale * 0.5f);
			int h = Mathf.FloorToInt ((float)height * ConventionController.UserConvention.HeightScale * 0.5f);
			// The render texture is always square, sized by the longer side.
			if (w > h) {
				h = w;
			} else {
				w = h;
			}
			if (w > 2000) {
				w = 2000;
				h = 2000;
			}
			// The lower bound is checked after the upper one, so the final side stays between 300
			// and 2000.
			if (w < 300) {
				w = 300;
				h = 300;
			}
			PublicModeClass.UserMode.ConventionCamera.GetComponent<Camera> ().targetTexture = new RenderTexture (w, h, 0);
		} else {
			// At 768 pixels high or less, half the tile size is used without the convention
			// scales, and the side is clamped to between 200 and 1000.
			int w = Mathf.FloorToInt ((float)width * 0.5f);
			int h = Mathf.FloorToInt ((float)height * 0.5f);
			if (w > h) {
				h = w;
			} else {
				w = h;
			}
			if (w > 1000) {
				w = 1000;
				h = 1000;
			}
			if (w < 200) {
				w = 200;
				h = 200;
			}
			PublicModeClass.UserMode.ConventionCamera.GetComponent<Camera> ().targetTexture = new RenderTexture (w, h, 0);
		}
		// Both sampling settings are applied after either branch has assigned the new texture.
		PublicModeClass.UserMode.ConventionCamera.GetComponent<Camera> ().targetTexture.anisoLevel = 16;
		PublicModeClass.UserMode.ConventionCamera.GetComponent<Camera> ().targetTexture.filterMode = FilterMode.Bilinear;
	}

	void Update ()
	{
		if (Input.GetMouseButtonDown (0)) {
			// Clicks are ignored while any of these other modes or UI overlays is active, or when
			// the pointer is over UI.
			if (DrawHome.MouseInput.IsMove || ARPavingController.Init.IsShow || NetPlanController.Init.IsShow || PinhuaController.UserController.CreatPinhua || UIController.UIObject.QuanjingBtn.isOn || IPointerOverUI.Instance.IsPointerOverUIObject () || DrawWaveLineController.Init != null) {
				return;
			}
			ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			// The Pinhua layer is tested before the House layer, so pieces on it take the click
			// ahead of the surface beneath them.
			if (Physics.Raycast (ray, out hit, 100, 1 << LayerMask.NameToLayer ("Pinhua"))) {
				if (hit.collider.tag == "pinhua") { //点击了拼花
					if (IsRotate) { //如果进入旋转模式
						// Toggles the piece's yaw between 0 and 90 degrees while keeping its x
						// rotation.
						if (hit.transform.rotation.eulerAngles.y >= 90) {
							hit.collider.transform.rotation = Quaternion.Euler (hit.collider.transform.eulerAngles.x, 0, 0);
						} else {
							hit.collider.transform.rotation = Quaternion.Euler (hit.collider.transform.eulerAngles.x, 90, 0);
						}
					}
					if (IsMove) {
						MoveGO = hit.collider.gameObject;
						MoveGOPosition = MoveGO.transform.position;
					}
					return;
				} else { 
					// In move mode, a hit on the Pinhua layer without the pinhua tag clears the
					// selection and does not fall through to the House test.
					if (IsMove) {
						MoveGO = null;
						return;
					}
				}
			}
			if (Physics.Raycast (ray, out hit, 100, 1 << LayerMask.NameToLayer ("House"))) {
				if (PM == ProductModel.None) { //如果是正常模式
					// MoveGO is set for any House hit in normal mode, including bodaxian, which is
					// excluded only from moving and rotating.
					MoveGO = hit.collider.gameObject;
					if (hit.collider.tag != "bodaxian") {
						//如果进入移动模式
						if (IsMove) {
							// The offset at press time is the base that the floor drag adds to, so
							// the whole floor drag is measured from this value.
							oldMainTextureOffset = hit.collider.GetComponent<Renderer> ().material.mainTextureOffset;
							MouseMoveClass.Initialize ();
						} else if (IsRotate) {  //如果进入旋转模式
							// Steps _Angle through 0, 0.7854, 1.571 and 2.356 and back to 0, the
							// same angle Cos and Sin use when a drag is rotated; a value outside
							// this set also resets to 0.
							float ro = hit.collider.GetComponent<Renderer> ().material.GetFloat ("_Angle");
							float ang = 0;
							if (ro == 0) {
								ang = 0.7854f;
							} else if (ro == 0.7854f) {
								ang = 1.571f;
							} else if (ro == 1.571f) {
								ang = 2.356f;
							} else if (ro == 2.356f)
								ang = 0;
							hit.collider.GetComponent<Renderer> ().material.SetFloat ("_Angle", ang);
						}
					}
					// A plain click with neither move nor rotate mode on paints the selected
					// texture onto the hit object.
					if (!IsMove && !IsRotate) {
						SetNewTex (hit.collider.tag, hit.collider.gameObject);
					}
				} else if (PM == ProductModel.Creat) { //如果是单墙模式
					if (hit.collider.tag == "wall" || hit.collider.tag == "floor" || hit.collider.tag == "beijingqiang") {
						AreaController.Init.CreatHP (hit);
					}
				} else if (PM == ProductModel.SuperCreat) {
					if (hit.collider.tag == "wall" || hit.collider.tag == "floor" || hit.collider.tag == "beijingqiang") {
						GameObject area = AreaController.Init.CreatSuperHP (hit);
						// The new area's center object is painted a frame later by the coroutine,
						// not in this frame.
						StartCoroutine (ISetNewTex (area));
					}	
				}
			}
		} else if (Input.GetMouseButton (0)) {
			// During a product drag, the House object under the cursor is tinted with the
			// selection color, and the previous one is restored when the cursor leaves it.
			if (ProductDrag.IsDrag) {
				//不为空，上个选中的物体变色
				ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				if (Physics.Raycast (ray, out hit, 100, 1 << LayerMask.NameToLayer ("House"))) {
					if (hit.collider != null) {
						if (MoveGO != null) {
							if (hit.collider.gameObject != MoveGO) {
								// ResetGOColor clears MoveGO, so it is set again straight after.
								ResetGOColor (MoveGO);
								MoveGO = hit.collider.gameObject;
								MoveGO.GetComponent<MeshRenderer> ().material.color = GlobalClass.SelectModeColor;
							}
						} else {
							MoveGO = hit.collider.gameObject;
							MoveGO.GetComponent<MeshRenderer> ().material.color = GlobalClass.SelectModeColor;
						}
					} else {
						ResetGOColor (MoveGO);
					}
				} else {
					ResetGOColor (MoveGO);
				}
			} else {
				if (PinhuaController.UserController.CreatPinhua || UIController.UIObject.QuanjingBtn.isOn || IPointerOverUI.Instance.IsPointerOverUIObject ()) {
					return;
				}
				if (IsMove) { //如果进入移动模式
					ray = Camera.main.ScreenPointToRay (Input.mousePosition);
					if (Physics.Raycast (ray, out hit, 100, 1 << LayerMask.NameToLayer ("House"))) {
						if (MoveGO != null) {
							if (MoveGO.layer == LayerMask.NameToLayer ("Pinhua")) {
								//移动拼花
								//第一次点击的时候记录全局坐标和模型坐标
								if (OldMovePosition == Vector3.zero) {
									// The first held frame only records the hit point; later
									// frames move the piece by the world-space distance from it,
									// added to its position at press time.
									OldMovePosition = hit.point;
								} else {
									Vector3 newPos = hit.point;
									Vector3 offset = newPos - OldMovePosition;
									Vector3 movePos = offset + MoveGOPosition;
									Rect screenRect = new Rect (0, 0, Screen.width, Screen.height);
									Vector3 modeposition = Camera.main.WorldToScreenPoint (movePos);
									// The move applies only if the new position projects inside
									// the screen rectangle, and the piece's height is kept.
									if (screenRect.Contains (modeposition)) {
										MoveGO.transform.position = new Vector3 (movePos.x, MoveGO.transform.position.y, movePos.z);  
									}
								}               
							} else if (PM == ProductModel.None) {
								float ro = MoveGO.GetComponent<Renderer> ().material.GetFloat ("_Angle");
								if (hit.collider.gameObject.tag == "floor") {
									if (OldMovePosition == Vector3.zero) {
										// Floor points are taken in the parent's local space, and
										// OldMovePosition is not updated afterwards, so each
										// frame's offset is the total since the drag began.
										OldMovePosition = MoveGO.transform.parent.InverseTransformPoint (hit.point);
									} else {
										Vector3 newPos = MoveGO.transform.parent.InverseTransformPoint (hit.point);
										Vector3 offset = newPos - OldMovePosition;
										// Rotates the drag by the material's _Angle so the texture
										// follows the cursor whatever its rotation; with _Angle 0
										// the vector is just the x and z of the drag.
										Vector2 offsetV2 = new Vector2 (offset.x * Mathf.Cos (ro) - offset.z * Mathf.Sin (ro), offset.x * Mathf.Sin (ro) + offset.z * Mathf.Cos (ro));
										Vector2 textureScale = MoveGO.GetComponent<Renderer> ().material.mainTextureScale;
										// Example: _Angle 0, local drag (0.5, 0, 0.2) and texture
										// scale (2, 2) give a UV shift of (1, 0.4).
										offsetV2 = new Vector2 (offsetV2.x * textureScale.x, offsetV2.y * textureScale.y);
										// The sign of the shift is reversed when
										// DrawHome.DrawController.Init exists.
										if (DrawHome.DrawController.Init != null) {
											MoveGO.GetComponent<Renderer> ().material.mainTextureOffset = oldMainTextureOffset - offsetV2;	
										} else {
											MoveGO.GetComponent<Renderer> ().material.mainTextureOffset = oldMainTextureOffset + offsetV2;	
										}
									}
								} else {
									Vector3 normal = hit.normal;
									Vector2 MouseScreenPosition = Input.mousePosition;
									if (OldMovePosition == Vector3.zero || OldMoveScreenPosition == Vector2.zero) {
										// Rotating the hit point so the wall normal maps onto
										// Vector3.back lets its x and y be read as in-plane
										// coordinates for any wall facing.
										OldMovePosition = Quaternion.FromToRotation (Vector3.back, normal) * hit.point;
										OldMoveScreenPosition = Input.mousePosition;
									} else {
										Vector2 mousPos = MouseScreenPosition - OldMoveScreenPosition;
										// Only the direction of the screen movement is kept;
										// Mathf.Sign returns 1 for zero, so a still axis counts as
										// positive.
										mousPos = new Vector2 (Mathf.Sign (mousPos.x), Mathf.Sign (mousPos.y));
										Vector3 newPos = Quaternion.FromToRotation (Vector3.back, normal) * hit.point;
										Vector2 offset = newPos - OldMovePosition;
										// The wall drag is incremental: each frame adds the size
										// of the in-plane step, signed by the screen direction, to
										// the running totals.
										offsetX -= Mathf.Abs (offset.x) * mousPos.x;
										offsetY -= Mathf.Abs (offset.y) * mousPos.y;
										//移动UV
										Vector2 offsetV2 = new Vector2 (offsetX * Mathf.Cos (ro) - offsetY * Mathf.Sin (ro), offsetX * Mathf.Sin (ro) + offsetY * Mathf.Cos (ro));
										Vector2 textureScale = MoveGO.GetComponent<Renderer> ().material.mainTextureScale;
											// For beijingqiang the shift is set to the texture
											// scale over the mesh size, so it is sized for the
											// whole wall; example: width 2 and scale 4 give 1 / (2
											// / 4) = 2.
											if (MoveGO.tag == "beijingqiang") {
												// The x extent is used when it is above 1, otherwise
												// the z extent, because one of the two is the wall's
												// width depending on how it faces.
												if (hit.collider.GetComponent<MeshRenderer> ().bounds.size.x > 1) {
													textureScale.x = 1 / (hit.collider.GetComponent<MeshRenderer> ().bounds.size.x / textureScale.x);
												}else{
													textureScale.x = 1 / (hit.collider.GetComponent<MeshRenderer> ().bounds.size.z / textureScale.x);
												}
												textureScale.y = 1 / (hit.collider.GetComponent<MeshRenderer> ().bounds.size.y / textureScale.y);
											}
										offsetV2 = new Vector2 (offsetV2.x * textureScale.x, offsetV2.y * textureScale.y);
										MoveGO.GetComponent<Renderer> ().material.mainTextureOffset = oldMainTextureOffset + offsetV2;	
										// Both anchors advance each frame, unlike the floor case,
										// because the wall offset is accumulated.
										OldMoveScreenPosition = MouseScreenPosition;
										OldMovePosition = newPos;
									}
								}
							}
						}
					}
				}
			}
		} else if (Input.GetMouseButtonUp (0)) {
			// Clearing the anchors and running totals makes the next drag start fresh.
			OldMovePosition = Vector3.zero;
			OldMoveScreenPosition = Vector2.zero;
			offsetX = 0;
			offsetY = 0;
			ResetGOColor (MoveGO);
		}
	}

	void ResetGOColor (GameObject GO)
	{
		// Pinhua-layer objects are never tinted, so they are left alone and MoveGO stays set.
		if (GO != null && GO.layer != LayerMask.NameToLayer ("Pinhua")) {
			// Area objects restore their own color through AreaEntity; all others return to white.
			if (GO.tag == "area") {
				GO.GetComponent<AreaEntity> ().ResetColor ();
			} else {
				GO.GetComponent<MeshRenderer> ().material.color = Color.white;
			}
			MoveGO = null;
		}
	}

	public void EndProductDrag ()
	{
		if (MoveGO != null) {
			// Paints the object highlighted during the product drag, then clears its tint and the
			// selection.
			SetNewTex (MoveGO.tag, MoveGO);
			ResetGOColor (MoveGO);
		}
	}

	IEnumerator ISetNewTex (GameObject _target)
	{
		// Waits one frame so GetCenterObject runs after the frame in which CreatSuperHP made the
		// area.
		yield return null;
		GameObject go = _target.GetComponent<Area04> ().GetCenterObject ();
		SetNewTex (go.tag, go);
	}

	private void SetNewTex (string _tag, GameObject _target)
	{
		// The bodaxian tag is handled entirely by its own controller and skips the signature, undo
		// and asset unload below.
		if (_tag == "bodaxian") {
			BodaxianController.Init.ChangeTexture (_target, SelectTexture);
		} else {
			Texture2D tempImage = null;
			float scaleX = 0;
			float scaleY = 0;
			int modewith = 0;
			int modeheight = 0;
			float open = 0;
			Vector2 ZFScale = Vector2.one;
			string PavingString = string.Empty;
			// Snapshots the shader values before any of the changes below, for use as the undo
			// state.
			TempZF tzf = GetTempZF (_target);
			if (LoadProduct.LoadProductObject.ProductType == "public") {
				if (PavingType == PavingMethod.Conventional) {
					// Area targets and the cg01 mode tile a mip copy of the selected texture at
					// scale 1; other modes use the convention texture with its width and height
					// scales.
					if (_tag == "area" || ConventionController.UserConvention.CvMode.name == "cg01") {
						if (SelectTexture == null) {
							return;
						}
						tempImage = ImageTool.ApplyTextureOfMips (SelectTexture);
						// The prefix is left off when the name already contains the marker tested
						// here.
						if(!SelectTextureName.Contains("组合铺贴")){
							tempImage.name = "常规铺贴@cg01@" + SelectTextureName;
						}
						scaleX = 1;
						scaleY = 1;
						modewith = width;
						modeheight = height;
					} else {
						if (ConventionController.UserConvention.ConventionTexture != null) {
							tempImage = ConventionController.UserConvention.ConventionTexture;
						} else {
							tempImage = ConventionController.UserConvention.CreatConventionTexture ();
						}
						scaleX = ConventionController.UserConvention.WidthScale;
						scaleY = ConventionController.UserConvention.HeightScale;
						ZFScale = new Vector2 (scaleX, scaleY);
						modewith = width;
						modeheight = height;
					}
					if (tempImage != null) {
						//关闭当前铺贴才改转角
						if (ModeStaticClass.ModeClass.HaveZhuanFeng.ContainsKey (_target.name) || _tag == "area") {
							//如果模型没有开启过做不改转角  如果是地砖则一定改转角
							if (!ConventionController.UserConvention.ModeNoZhuanFeng) {
								_target.GetComponent<MeshRenderer> ().material.SetFloat ("_OpenZF", 0);
								open = 0;
							} else {
								_target.GetComponent<MeshRenderer> ().material.SetFloat ("_OpenZF", 1f);
								open = 1;
							}
						}
						ZFController.Init.SetZhuanFeng (_target);
					} else {
						return;
					}
				//异型铺贴
				} else if (PavingType == PavingMethod.Irregular) {
					// For the irregular method the signature starts with the ZF string, so a
					// change there alone causes a repaint.
					tempImage = IrregularController.UserIrregular.IrregularTexture;
					PavingString = ZFController.Init.GetZFString ();
					if (tempImage != null) {
						//缩放为1时关闭转角
						if (IrregularController.UserIrregular.ModeScale == Vector2.zero) {
							_target.GetComponent<MeshRenderer> ().material.SetFloat ("_OpenZF", 0);
							open = 0;
						} else {
							//如果模型没有开启过转角 不改转角  如果是地砖则一定改转角
							if (ModeStaticClass.ModeClass.HaveZhuanFeng.ContainsKey (_target.name) || _tag == "area") {
								_target.GetComponent<MeshRenderer> ().material.SetFloat ("_OpenZF", 1);
								open = 1;
								ZFScale = IrregularController.UserIrregular.ModeScale;
								ZFController.Init.SetZhuanFeng (_target);
							}
						}
						scaleX = IrregularController.UserIrregular.SizeScaleValue;
						scaleY = IrregularController.UserIrregular.SizeScaleValue;
						modewith  = IrregularController.UserIrregular.Width;
						modeheight  = IrregularController.UserIrregular.Height;
					} else {
						return;
					}
				}
			}
			// An empty entry is added first so the lookup below and the one in RecordModePaving
			// never miss.
			if (!PavingProperties.ContainsKey (_target.name)) {
				PavingProperties.Add (_target.name, string.Empty);
			}
			switch (_tag) {
			case "area":
			case "wall":
			case "floor":
				if (LoadProduct.LoadProductObject.ProductType == "public") {
					Debug.Log ("ok");
					// Example: a tile 600 wide with scale 1 gives 1000 / 600, about 1.667 repeats.
					float modeSCaleX = 1000 / ((float)modewith * scaleX);
					float modeSCale = 1000 / ((float)modeheight * scaleY);
					PavingString += _target.name + ConventionController.UserConvention.CvMode.name +tempImage.name+ new Vector2 (modeSCaleX, modeSCale).ToString () + ConventionController.UserConvention.ZhuanFengColor.ToString ();
					// An unchanged signature means the same paving is already applied, so nothing
					// is painted and the undo snapshots stay as they were.
					if (PavingString != PavingProperties [_target.name]) {
						// ProZhuan takes the state from before this paving and NextZhuan the state
						// after, so one step can be undone and redone.
						ProZhuan = RecordModePaving (_target, tzf);
						PavingProperties [_target.name] = PavingString;
						tempImage.wrapMode = TextureWrapMode.Repeat;
						_target.GetComponent<MeshRenderer> ().material.mainTexture = tempImage;
						AreaEntity AE = _target.GetComponent<AreaEntity> ();
						// Objects with an AreaEntity get the raw tile size and work out their own
						// scale; other objects get the 1000-based repeat count.
						if (AE != null) {
							AE.SetMainTextureScale (new Vector2 (modewith * scaleX, modeheight * scaleY), open, ZFScale);
						} else {
							_target.GetComponent<MeshRenderer> ().material.mainTextureScale = new Vector2 (modeSCaleX, modeSCale);
							if (ModeStaticClass.ModeClass.HaveZhuanFeng.ContainsKey (_target.name) || _tag == "area") {
								float z1 = modeSCaleX * ZFScale.x;
								float z2 = modeSCale * ZFScale.y;
								_target.GetComponent<MeshRenderer> ().material.SetVector ("_ZhuanFeng", new Vector2 (z1, z2));
							}
						}
						NextZhuan = RecordModePaving (_target, GetTempZF (_target));
						UIController.UIObject.ChexiaoBtn.interactable = true;
						UIController.UIObject.HuanyuanBtn.interactable = false;
					}
				} else {
					UguiNoticeBox.Show ("当前产品不可用于所选位置");
				}
				break;
			case "yaoxian":
				if (LoadProduct.LoadProductObject.ProductType == "yaoxian") {
					PavingString += _target.name + SelectTexture.name + new Vector2 (SelectTexture.width, SelectTexture.height).ToString ();
					if (PavingString != PavingProperties [_target.name]) {
						ProZhuan = RecordModePaving (_target, tzf);
						PavingProperties [_target.name] = PavingString;
						// Only the width sets the repeat count; the height sets the object's y
						// scale instead, at 100 pixels per unit.
						float modeSCaleX = 1000f / (float)SelectTexture.width;
						_target.GetComponent<MeshRenderer> ().material.mainTexture = ImageTool.ZoomPinHuaTexture (SelectTexture);
						if (_target.GetComponent<MeshRenderer> ().material.mainTexture.name != string.Empty && !_target.GetComponent<MeshRenderer> ().material.mainTexture.name.Contains("组合铺贴")) {
							_target.GetComponent<MeshRenderer> ().material.mainTexture.name = "腰线@@" + _target.GetComponent<MeshRenderer> ().material.mainTexture.name;
						}
						_target.GetComponent<MeshRenderer> ().material.mainTextureScale = new Vector2 (modeSCaleX, 1f);
						if (ModeStaticClass.ModeClass.HaveZhuanFeng.ContainsKey (_target.name)) {
							float modeSCale = 1000f / (float)SelectTexture.width;
							_target.GetComponent<MeshRenderer> ().material.SetVector ("_ZhuanFeng", new Vector2 (modeSCale, 1f));
						}
						float yaoxianHeight = SelectTexture.height / 100f;
						_target.transform.localScale = new Vector3 (_target.transform.localScale.x, yaoxianHeight, _target.transform.localScale.z);
						NextZhuan = RecordModePaving (_target, GetTempZF (_target));
						UIController.UIObject.ChexiaoBtn.interactable = true;
						UIController.UIObject.HuanyuanBtn.interactable = false;
					}
				} else {
					UguiNoticeBox.Show ("当前产品不可用于所选位置");
				}
				break;
			case "beijingqiang":
				if (LoadProduct.LoadProductObject.ProductType == "public") {
					//背景墙尺寸计算
					float x = 0;
					float y = 0;
					if (_target.GetComponent<MeshRenderer> ().bounds.size.x > 1f) {
						// Background-wall size is read from the world bounds in thousandths, so
						// the repeat count fits the whole wall; example: width 3, tile 600 and
						// scale 1 give 3000 / 600 = 5.
						x = _target.GetComponent<MeshRenderer> ().bounds.size.x * 1000f;
						y = _target.GetComponent<MeshRenderer> ().bounds.size.y * 1000f;
					} else {
						x = _target.GetComponent<MeshRenderer> ().bounds.size.z * 1000f;
						y = _target.GetComponent<MeshRenderer> ().bounds.size.y * 1000f;
					}
					float modeSCaleX = x / ((float)modewith * scaleX);
					float modeSCale = y / ((float)modeheight * scaleY);
					tempImage.wrapMode = TextureWrapMode.Repeat;
					PavingString += _target.name + ConventionController.UserConvention.CvMode.name + tempImage.name + new Vector2 (modeSCaleX, modeSCale).ToString ();
					if (PavingString != PavingProperties [_target.name]) {
						ProZhuan = RecordModePaving (_target, tzf);
						PavingProperties [_target.name] = PavingString;
						_target.GetComponent<MeshRenderer> ().material.mainTexture = tempImage;
						_target.GetComponent<MeshRenderer> ().material.mainTextureScale = new Vector2 (modeSCaleX, modeSCale);
						if (ModeStaticClass.ModeClass.HaveZhuanFeng.ContainsKey (_target.name)) {
							Debug.Log (_target.name);
							float z1 = modeSCaleX * ZFScale.x;
							float z2 = modeSCale * ZFScale.y;
							// Unlike floors and walls, the _ZhuanFeng vector also carries the
							// wall's size in its last two parts.
							_target.GetComponent<MeshRenderer> ().material.SetVector ("_ZhuanFeng", new Vector4 (z1, z2, x, y));
						}
						NextZhuan = RecordModePaving (_target, GetTempZF (_target));
						UIController.UIObject.ChexiaoBtn.interactable = true;
						UIController.UIObject.HuanyuanBtn.interactable = false;
					}
				} else if (LoadProduct.LoadProductObject.ProductType == "beijingqiang") {
					// A beijingqiang product is stretched once over the whole object at scale 1,
					// and _OpenZF is turned off for objects listed in HaveZhuanFeng.
					PavingString += _target.name + SelectTexture.name + SelectTexture.width.ToString () + SelectTexture.height.ToString ();
					if (PavingString != PavingProperties [_target.name]) {
						ProZhuan = RecordModePaving (_target, tzf);
						PavingProperties [_target.name] = PavingString;
						_target.GetComponent<MeshRenderer> ().material.mainTexture = SelectTexture;
						if (_target.GetComponent<MeshRenderer> ().material.mainTexture.name != string.Empty && !_target.GetComponent<MeshRenderer> ().material.mainTexture.name.Contains ("组合铺贴")) {
							_target.GetComponent<MeshRenderer> ().material.mainTexture.name = "背景墙@@" + _target.GetComponent<MeshRenderer> ().material.mainTexture.name;
						}
						_target.GetComponent<MeshRenderer> ().material.mainTextureScale = new Vector2 (1f, 1f);
						if (ModeStaticClass.ModeClass.HaveZhuanFeng.ContainsKey (_target.name)) {
							_target.GetComponent<MeshRenderer> ().material.SetFloat ("_OpenZF", 0);
						}
						NextZhuan = RecordModePaving (_target, GetTempZF (_target));
						UIController.UIObject.ChexiaoBtn.interactable = true;
						UIController.UIObject.HuanyuanBtn.interactable = false;
					}
				}else{
					UguiNoticeBox.Show ("当前产品不可用于所选位置");
				}
				break;
			}
			// Runs after every paving attempt that reaches this point, whether or not anything
			// changed.
			Resources.UnloadUnusedAssets ();
		}
	}

	//获取场景中转角参数
	public TempZF GetTempZF (GameObject mode)
	{
		// Reads the object's current ZF shader values into a TempZF so they can be stored with a
		// snapshot.
		TempZF tzf;
		tzf = new TempZF ();
		Material Mat = mode.GetComponent<MeshRenderer> ().material;
		tzf.OpenZF = Mat.GetFloat ("_OpenZF");
		tzf.ZFWidth = Mat.GetFloat ("_ZFWidth");
		tzf.ZFType = Mat.GetFloat ("_ZFType");
		tzf.TypeWidth = Mat.GetFloat ("_TypeWidth");
		tzf.TypeDirection = Mat.GetFloat ("_TypeDirection");
		tzf.ZFColor = Mat.GetColor ("_ZFColor");
		tzf.ZhuanFeng = Mat.GetVector ("_ZhuanFeng");
		return tzf;
	}

	public PavingStruct RecordModePaving (GameObject mode, TempZF tzf)
	{
		// Captures everything UndoModePaving and ReductionModePaving restore: scale, texture, UV
		// scale and offset, paving signature and ZF values.
		PavingStruct tempTex;
		tempTex = new PavingStruct ();
		Material Mat = mode.GetComponent<MeshRenderer> ().material;
		tempTex.ModeName = mode.name;
		tempTex.ModeLocalScale = mode.transform.localScale;
		tempTex.MainTexture = Mat.mainTexture;
		// Relies on SetNewTex having added this name's entry; calling it for a name with no entry
		// throws.
		tempTex.PavingPropertie = PavingProperties [mode.name];
		tempTex.OpenZF = tzf.OpenZF;
		tempTex.MainTextureScale = Mat.mainTextureScale;
		tempTex.MainTextureOffset = Mat.mainTextureOffset;
		tempTex.ZFWidth = tzf.ZFWidth;
		tempTex.ZFType = tzf.ZFType;
		tempTex.TypeWidth = tzf.TypeWidth;
		tempTex.TypeDirection = tzf.TypeDirection;
		tempTex.ZFColor = tzf.ZFColor;
		tempTex.ZhuanFeng = tzf.ZhuanFeng;
		return tempTex;
	}

	//上一步
	public void UndoModePaving ()
	{
		// Only one snapshot is held, so repeated calls restore the same state; the object is found
		// again by name because the snapshot keeps no reference to it.
		if (ProZhuan != null) {
			PavingStruct mp = (PavingStruct)ProZhuan;
			GameObject go = FindGameObject (mp.ModeName, ModeStaticClass.ModeClass.transform.parent);
			go.transform.localScale = mp.ModeLocalScale;
			Material Mat = go.GetComponent<MeshRenderer> ().material;
			Mat.mainTexture = mp.MainTexture;
			Mat.mainTextureOffset = mp.MainTextureOffset;
			Mat.mainTextureScale = mp.MainTextureScale;
			Mat.SetFloat ("_ZFWidth", mp.ZFWidth);
			Mat.SetVector ("_ZhuanFeng", mp.ZhuanFeng);
			Mat.SetFloat ("_ZFType", mp.ZFType);
			Mat.SetFloat ("_TypeWidth", mp.TypeWidth);
			Mat.SetFloat ("_TypeDirection", mp.TypeDirection);
			Mat.SetColor ("_ZFColor", mp.ZFColor);
			Mat.SetFloat ("_OpenZF", mp.OpenZF);
			// The signature is restored too, so painting the same texture again after an undo is
			// not skipped.
			PavingProperties [mp.ModeName] = mp.PavingPropertie;
		}
	}

	GameObject FindGameObject (string name, Transform parent)
	{
		// Depth-first search that returns the first match in child order; once one is found, the
		// null check stops further descent.
		GameObject go = null;
		for (int i = 0; i < parent.childCount; i++) {
			if (go == null) {
				if (parent.GetChild (i).name == name) {
					go = parent.GetChild (i).gameObject;
					break;
				} else {
					go = FindGameObject (name, parent.GetChild (i));
				}
			}
		}

		return go;
	}

	public void ReductionModePaving ()
	{
		if (ProZhuan != null) {
			// Restores the after-paving snapshot onto the same object by the same steps as
			// UndoModePaving.
			PavingStruct mp = (PavingStruct)NextZhuan;
			GameObject go = FindGameObject (mp.ModeName, ModeStaticClass.ModeClass.transform.parent);
			go.transform.localScale = mp.ModeLocalScale;
			Material Mat = go.GetComponent<MeshRenderer> ().material;
			Mat.mainTexture = mp.MainTexture;
			Mat.mainTextureOffset = mp.MainTextureOffset;
			Mat.mainTextureScale = mp.MainTextureScale;
			Mat.SetFloat ("_ZFWidth", mp.ZFWidth);
			Mat.SetVector ("_ZhuanFeng", mp.ZhuanFeng);
			Mat.SetFloat ("_ZFType", mp.ZFType);
			Mat.SetFloat ("_TypeWidth", mp.TypeWidth);
			Mat.SetFloat ("_TypeDirection", mp.TypeDirection);
			Mat.SetColor ("_ZFColor", mp.ZFColor);
			Mat.SetFloat ("_OpenZF", mp.OpenZF);
			PavingProperties [mp.ModeName] = mp.PavingPropertie;
		}
	}
}
