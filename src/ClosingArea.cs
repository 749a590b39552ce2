using UnityEngine;

/// <summary>
/// اشکال مناطق غربال شده
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class ClosingArea : MonoBehaviour
{
	private Mesh mesh;
	private int xSize = 4, ySize = 4;
	/// <summary>
	/// مرز های بر تفکیک نهایی زمین بازی
	/// </summary>
	private Vector3[] outers;

	#region Mesh
	/// <summary>
	/// این جدول مشخص کننده این است که رئوس مثلث چگونه بهم متصل اند
	/// این جدول شامل 16 نقطه می باشد
	/// </summary>
	private Vector3[][] table;
	/// <summary>
	/// ماتریسی از رئوس الکی که برای برخی از مثلث های بس گرفته می شوند
	/// </summary>
	private Vector3[] vertices;
	/// <summary>
	/// بر تفکیک نهایی رئوس مثلث ها
	/// </summary>
	private int[] triangles;
	/// <summary>
	/// ماتریس مختصات بافت رئوس مثلث ها
	/// در ناحیه پایه
	/// </summary>
	private Vector2[] uv;
	/// <summary>
	/// ماتریس بافت رئوس مثلث ها
	/// </summary>
	private Vector2[] uvs;
	/// <summary>
	/// اندازه تمام پالت ها
	/// </summary>
	private Color32[] colors;
	#endregion
	public string sortingLayerName;
	public int sortingOrder;


	#region Init

	private void Awake()
	{
		uv = new Vector2[4];
		uv[0] = new Vector2(0, 1);
		uv[1] = new Vector2(1, 1);
		uv[2] = new Vector2(0, 0);
		uv[3] = new Vector2(1, 0);

		Generate();
		GetComponent<MeshRenderer>().sortingLayerName = sortingLayerName;
		GetComponent<MeshRenderer>().sortingOrder = sortingOrder;
	}


	private void Generate()
	{
		int outer;
		float tempX, tempY;

		// Corners sit at ±GridSize/2, truncated to an integer first. GridSize 25 gives -12 and 12.
		outer = (int)(-Values.Instance.GridSize / 2);
		tempX = outer;
		tempY = outer;
		outers = new Vector3[]
		{
			new Vector3(tempX, tempY),
			new Vector3(-tempX, tempY),
			new Vector3(tempX, -tempY),
			new Vector3(-tempX, -tempY)
		};
		GetComponent<MeshFilter>().mesh = mesh = new Mesh();

		mesh.name = "ClosingArea";

		//اندازه گذاری و تقسیم گرید به تعداد ردیف و ستون که پیشتر مشخص کردیم
		//فعلا ما 16 نقطه در جدول قرار می دهیم
		//هرکدام می توانند نقاط حاشیه دست یک حالت غربال شده و یا حالت کامل غربال
		table = new Vector3[xSize][];
		for (int i = 0; i < xSize; i++)
		{
			table[i] = new Vector3[ySize];
		}

		//تعداد مثلث ها*تعداد رئوس مثلث ها در 4 ضرب می شود
		//این بدان دلیل است که ما رئوس را تکرار می کنیم
		//به منظور اینکه اشکال غیر تکراری تولید شوند
		vertices = new Vector3[(xSize - 1) * (ySize - 1) * 4];
		uvs = new Vector2[vertices.Length];
		colors = new Color32[vertices.Length];

		//برای همه مثلث ها که 16 مثلث هستند برای هر مثلث بیس 6
		//این بدان جهت است که اندیس های رئوس انواع مثلث ها در این آرایه قرار می گیرند
		//هر مثلث متشکل از سه نقطه مجزا می باشد
		triangles = new int[(xSize - 1) * (ySize - 1) * 6];

		SetTablePoints(outers);
		SetVertices();
		SetTriangles();
		SetUVandColor();
	}
	#endregion


	#region SetMesh

	/// <summary>
	/// مکان نقاط جدول نسبت به ورودی
	/// </summary>
	/// <param name="inners">جدول نقاطWrapper</param>
	private void SetTablePoints(Vector3[] inners)
	{
		// The inners order must match outers. inners[k] is the inner corner that faces outers[k],
		// and the two mixed points join them along each edge.
		table[0][0] = outers[0];
		table[0][1].Set(inners[0].x, outers[0].y, 0);
		table[1][0].Set(outers[0].x, inners[0].y, 0);
		table[1][1] = inners[0];

		table[0][3] = outers[1];
		table[0][2].Set(inners[1].x, outers[1].y, 0);
		table[1][3].Set(outers[1].x, inners[1].y, 0);
		table[1][2] = inners[1];

		table[3][0] = outers[2];
		table[3][1].Set(inners[2].x, outers[2].y, 0);
		table[2][0].Set(outers[2].x, inners[2].y, 0);
		table[2][1] = inners[2];

		table[3][3] = outers[3];
		table[3][2].Set(inners[3].x, outers[3].y, 0);
		table[2][3].Set(outers[3].x, inners[3].y, 0);
		table[2][2] = inners[3];
	}


	/// <summary>
	/// شروع تولید شکل از گام های اولیه
	/// تولید مثلث ها
	/// فرآخوانی تابع تولید مثلث ها
	/// </summary>
	private void SetVertices()
	{
		int v = 0;
		for (int x = 0; x < xSize - 1; x++)
		{
			for (int y = 0; y < ySize - 1; y++)
			{
				vertices[v] = table[x][y];
				vertices[v + 1] = table[x][y + 1];
				vertices[v + 2] = table[x + 1][y];
				vertices[v + 3] = table[x + 1][y + 1];
				v += 4;
			}
		}

		mesh.vertices = vertices;
	}


	/// <summary>
	/// تولید مثلث ها به وسیله بیس
	/// بافت و موقعیت مثلث بخاطر توالی رئوس مشخص می شود
	/// </summary>

	private void SetTriangles()
	{
		for (int j = 0, i = 0; i < vertices.Length; i += 4, j += 6)
		{

			// Each cell becomes two triangles (0,2,1) and (1,2,3), and their winding decides which
			// side faces the camera.
			triangles[j] = i + 0;
			triangles[j + 1] = i + 2;
			triangles[j + 2] = i + 1;
			triangles[j + 3] = i + 1;
			triangles[j + 4] = i + 2;
			triangles[j + 5] = i + 3;
		}

		mesh.triangles = triangles;
	}


	/// <summary>
	/// اختصاص بافت به شکل مثلث ها
	/// </summary>
	private void SetUVandColor()
	{
		// Alpha 128 makes the border half transparent.
		Color32 col = Color.red;
		col.a = 128;

		//با توجه به اینکه بافت رئوس 4*4 می باشد
		//شکل هر مثلث باید مشخص باشد
		//بجای اینکه تنها از یک بافت استفاده کنیم و رئوس را تکرار کنیم
		//اینگونه به بافت دلخواه برای رئوس متفاوت دست پیدا می کنیم
		//در این مثال در بافت تنها 2 تا 4 رئوس قابل مشاهده و متفاوت با هم هستند
		for (int i = 0; i < vertices.Length; i += 4)
		{
			uvs[i] = uv[0];
			uvs[i + 1] = uv[1];
			uvs[i + 2] = uv[2];
			uvs[i + 3] = uv[3];
			// Vertex 16 starts cell x=1, y=1, which is the centre cell. It keeps the default
			// Color32, whose alpha is 0, so the play area stays see-through.
			if (i != 16)
			{
				colors[i] = col;
				colors[i + 1] = col;
				colors[i + 2] = col;
				colors[i + 3] = col;
			}
		}

		mesh.uv = uvs;
		mesh.colors32 = colors;
	}
	#endregion


	/// <summary>
	/// Only positions change, and the vertex count stays the same, so the triangles, UVs and
	/// colours set in Generate still match.
	/// </summary>
	public void SetInnerSize(Vector3[] inner)
	{
		SetTablePoints(inner);
		SetVertices();
	}
}
