/*
 * Makes a mesh ripple by raising each vertex by a sine of time times speed plus the sum of its
 * original coordinates, multiplied by scale.
 */
using UnityEngine;

public class SinusCurveModifier : MonoBehaviour {
     
    public float speed;
    private Vector3[] baseHeight;
    public float scale = 2.0f;
 
    void Update() {
 
        Mesh mesh = GetComponent<MeshFilter>().mesh;
 
        // The original vertices are cached on the first frame, so the offsets never build up.
        if(baseHeight==null)
            baseHeight= mesh.vertices;
 
        Vector3[] vertices = new Vector3[baseHeight.Length];
        for (int i=0;i<vertices.Length;i++)
        {
            Vector3 vertex          = baseHeight[i];
            vertex.y              += Mathf.Sin(Time.time * speed+baseHeight[i].x + baseHeight[i].y + baseHeight[i].z) * scale;
            vertices[i]  = vertex;
        }
 
        mesh.vertices = vertices;
        mesh.RecalculateNormals();
    }
}
