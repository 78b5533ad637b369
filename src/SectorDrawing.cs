/*
 * Builds a fan-shaped mesh for a circular sector skill area, plus a matching 2D trigger polygon
 * collider. Initialize reads angle and radius from a sector SkillArea and tints the renderer. When
 * usingSkill is set it builds the mesh at once; otherwise Update builds it once, in edit mode as
 * well. ShowSkillSectorRange splits the arc into slices of at most degreeInterval degrees, each a
 * triangle from the origin, and copies the vertices into the collider path.
 */
using UnityEngine;
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class SectorDrawing : MonoBehaviour
{
	public float centerDegree;
	public float angleDegree;
	public float radius;

	/// <summary>
	/// UV of the apex vertex; rim vertices get the cosine and sine of their angle instead.
	/// </summary>
	Vector2 uvCenter = new Vector2(0.5f , 0.5f);
	public PolygonCollider2D polygonCollider;
	[SerializeField]
	float degreeInterval;
	Mesh mesh;
	MeshFilter meshFilter;
	Vector3[] vertices;
	int[] triangles;
	Vector2[] uvs;
	bool isDrawing;
	public bool usingSkill;
	public bool turnOver;

	public void Initialize(SkillArea area, Color32 areaColor)
	{
		if(area.primitive != SkillArea.ColliderPrimitive.Sector) return;

		mesh = new Mesh();
		meshFilter = gameObject.GetComponent<MeshFilter>();
		centerDegree = area.centerDegree;
		radius = area.radius;
		// Start angle chosen so the sector is centred on +Y. Example: a 60-degree sector runs from
		// 60 to 120 degrees, measured from +X.
		angleDegree = 90 - centerDegree / 2.0f;
		// Rotation is reset so orientation comes only from the mesh and the optional flip at draw
		// time.
		transform.localEulerAngles = Vector3.zero;
		MeshRenderer renderer = GetComponent<MeshRenderer>();
		if(renderer != null)
		{
			renderer.sortingLayerName = "SkillArea";
			// Only the RGB comes from areaColor; alpha is fixed at one half.
			renderer.materials[0].color = new Vector4(areaColor.r / 255f, areaColor.g / 255f, areaColor.b / 255f, 0.5f);
		}
		if(usingSkill)
		{
			ShowSkillSectorRange();
		}
	}

	void Update()
	{
		// Skill sectors are drawn from Initialize. Other sectors are drawn here once, after which
		// isDrawing stays true.
		if(usingSkill || mesh == null) return;
		if(isDrawing == false)
		{
			ShowSkillSectorRange();
		}
	}

	void ShowSkillSectorRange()
	{
		if(isDrawing == false)
		{
			isDrawing = true;
		}
		// The slice count rounds up. Example: 100 degrees with a 30-degree interval gives 3 full
		// slices plus one for the 10-degree remainder, so 4; the clamp below shortens the last
		// one.
		int cutNum = (int)(Mathf.Abs(centerDegree) / degreeInterval);
		if(centerDegree % degreeInterval != 0)
		{
			cutNum ++;
		}
		// For a negative sector the field itself is negated, so the angles step downward.
		if(centerDegree < 0)
		{
			degreeInterval *= -1;
		}
		mesh.Clear();
		// One apex vertex plus two rim vertices per slice; a rim point shared by neighbouring
		// slices is stored twice.
		vertices = new Vector3[cutNum * 2 + 1];
		triangles = new int[cutNum * 3];
		uvs = new Vector2[cutNum * 2 + 1];
		vertices[0] = Vector3.zero;
		uvs[0] = uvCenter;
		float startDeg = angleDegree;
		float endLineToDegree = centerDegree + angleDegree;
		float nextDegree = 0;
		float startRad = 0;
		float nextRad = 0;
		float startCos = 0;
		float startSin = 0;
		float nextCos = 0;
		float nextSin = 0;
		int vertexStartIndex = 0;
		int vertexNextIndex = 0;
		int triangleIndex = 0;
		for(int cutIndex = 0; cutIndex < cutNum; cutIndex ++)
		{
			nextDegree = startDeg + degreeInterval;
			// The clamp keeps the last slice from passing the end angle, whichever way the sweep
			// runs.
			if(centerDegree > 0)
			{
				if(nextDegree > endLineToDegree) nextDegree = endLineToDegree;
			}
			else
			{
				if(nextDegree < endLineToDegree) nextDegree = endLineToDegree;
			}
			startRad = Mathf.Deg2Rad * startDeg;
			nextRad = Mathf.Deg2Rad * nextDegree;
			startCos = Mathf.Cos(startRad);
			startSin = Mathf.Sin(startRad);
			nextCos = Mathf.Cos(nextRad);
			nextSin = Mathf.Sin(nextRad);
			vertexStartIndex = cutIndex * 2 + 1;
			vertexNextIndex = cutIndex * 2 + 2;
			triangleIndex = cutIndex * 3;
			
			vertices[vertexStartIndex].x = startCos * radius; 
			vertices[vertexStartIndex].y = startSin * radius;
			vertices[vertexStartIndex].z = 0;

			vertices[vertexNextIndex].x = nextCos * radius;
			vertices[vertexNextIndex].y = nextSin * radius;
			vertices[vertexNextIndex].z = 0;
			
			triangles[triangleIndex] = 0;
			// The winding order swaps with the sweep direction, so positive and negative sectors
			// face the same way.
			if(centerDegree > 0)
			{
				triangles[triangleIndex + 1] = vertexNextIndex;
				triangles[triangleIndex + 2] = vertexStartIndex;
			}
			else
			{
				triangles[triangleIndex + 1] = vertexStartIndex;
				triangles[triangleIndex + 2] = vertexNextIndex;
			}
			// A negative radius puts the rim vertices on the opposite side; negating the UVs keeps
			// their sign in step with the mirrored positions.
			if(radius > 0)
			{
				uvs[vertexStartIndex].x = startCos;
				uvs[vertexStartIndex].y = startSin;
				uvs[vertexNextIndex].x = nextCos;
				uvs[vertexNextIndex].y = nextSin;
			}
			else
			{
				uvs[vertexStartIndex].x = -startCos;
				uvs[vertexStartIndex].y = -startSin;
				uvs[vertexNextIndex].x = -nextCos;
				uvs[vertexNextIndex].y = -nextSin;
			}
			startDeg += degreeInterval;
		}

		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uvs;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		meshFilter.sharedMesh = mesh;
		meshFilter.sharedMesh.name = "CircularSectorMesh";
		// A PolygonCollider2D is added on each call. Its single path follows the vertex array:
		// apex, then each slice's two rim points.
		polygonCollider = this.gameObject.AddComponent<PolygonCollider2D>();
		polygonCollider.isTrigger = true;
		Vector2[] colliderPath = new Vector2[mesh.vertices.Length];
		for(int i = 0; i < colliderPath.Length; i++)
		{
			colliderPath[i] = new Vector2(mesh.vertices[i].x, mesh.vertices[i].y);
		}
		polygonCollider.SetPath(0, colliderPath);
		// For skill use the fill becomes fully transparent, and turnOver rotates the sector 180
		// degrees about Z.
		if(usingSkill)
		{
			renderer.materials[0].color = Vector4.zero;
			if(turnOver)
			{
				Vector3 euler = transform.localEulerAngles;
				euler.z += 180;
				transform.localEulerAngles = euler;
			}
		}
	}
}
