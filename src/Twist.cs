using UnityEngine;

public class Twist : MonoBehaviour {

	/// <summary>
	/// Radians each vertex turns about the local Y axis per unit of its height.
	/// </summary>
	public float twist;
	/// <summary>
	/// Turns per second of the whole mesh about the local Y axis.
	/// </summary>
	public float rotationSpeed;
	private Vector3[] baseVertices;
	private float angle;

	void Update() {

		Mesh mesh = GetComponent<MeshFilter>().mesh;

		// The first frame's vertices are cached, so the twist does not build up over frames.
		if(baseVertices == null)
			baseVertices = mesh.vertices;

		angle += rotationSpeed * 2 * Mathf.PI * Time.deltaTime;

		Vector3[] vertices = new Vector3[baseVertices.Length];
		for (int i = 0; i < vertices.Length; i++)
		{
			Vector3 vertex = baseVertices[i];
			float a = twist * vertex.y + angle;
			vertices[i] = new Vector3(vertex.x * Mathf.Cos(a) + vertex.z * Mathf.Sin(a), vertex.y, vertex.z * Mathf.Cos(a) - vertex.x * Mathf.Sin(a));
		}

		mesh.vertices = vertices;
		mesh.RecalculateNormals();
	}
}
