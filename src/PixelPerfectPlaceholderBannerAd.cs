/*
 * Draws a flat rectangle of a fixed pixel size at a pixel position on screen, as a two-triangle
 * mesh on camera c's near clip plane. Start adds the renderer and mesh filter before building, so
 * the build methods need Start to have run first. Each triangle appends its own three vertices,
 * UVs and normals to the lists and rebuilds the whole mesh; Clear empties the lists so building
 * starts over.
 */
using UnityEngine;
using System.Collections.Generic;


public class PixelPerfectPlaceholderBannerAd : MonoBehaviour 
{
	[SerializeField] private Camera c;
	[SerializeField] private Vector2 position;
	[SerializeField] private float widthInPixels = 230f;
	[SerializeField] private float heightInPixels = 50f;
	
	private List<int> indexBuffer = new List<int>();
	private List<Vector3> positions = new List<Vector3>();
	private List<Vector2> uvs = new List<Vector2>();
	private List<Vector3> normals = new List<Vector3>();
	private MeshFilter meshFilter;
	
	public void Start()
	{
		gameObject.AddComponent<MeshRenderer>();
		meshFilter = gameObject.AddComponent<MeshFilter>();
		
		CreateBannerAd(widthInPixels, heightInPixels, position);
	}
		
	public void CreateBannerAd(float width, float height, Vector2 pos)
	{
		Clear();
		
		position = pos;				   
		
		// Clockwise on screen, so both triangles face the camera.
		AddTriInPixelSpace(new Vector2(0, 0), new Vector2(0, heightInPixels), new Vector2(widthInPixels, 0));
		AddTriInPixelSpace(new Vector2(0, heightInPixels), new Vector2(widthInPixels, heightInPixels), new Vector2(widthInPixels, 0));
	}
	
	private int currentTriNumber;
	public void AddTriInPixelSpace(Vector2 pt1, Vector2 pt2, Vector2 pt3)
	{		
		// Each corner takes the texture at its place in the banner, e.g. the top-right corner (1, 1).
		uvs.Add(new Vector2(pt1.x / widthInPixels, pt1.y / heightInPixels));
		uvs.Add(new Vector2(pt2.x / widthInPixels, pt2.y / heightInPixels));
		uvs.Add(new Vector2(pt3.x / widthInPixels, pt3.y / heightInPixels));
		
		pt1.x += position.x;
		// position.y counts down from the top of the camera view, while screen points count up
		// from the bottom. With pixelHeight 480, position.y 0 and height 50, pt.y 0 becomes 430
		// and pt.y 50 becomes 480, which puts the banner at the top edge.
		pt1.y += (c.pixelHeight - position.y) - heightInPixels;		
		
		pt2.x += position.x;
		pt2.y += (c.pixelHeight - position.y) - heightInPixels;	
		
		pt3.x += position.x;
		pt3.y += (c.pixelHeight - position.y) - heightInPixels;	
		
		Vector3 w_pt1 = c.ScreenToWorldPoint(new Vector3(pt1.x, pt1.y, c.nearClipPlane));
		Vector3 w_pt2 = c.ScreenToWorldPoint(new Vector3(pt2.x, pt2.y, c.nearClipPlane));
		Vector3 w_pt3 = c.ScreenToWorldPoint(new Vector3(pt3.x, pt3.y, c.nearClipPlane));
		
		positions.Add(w_pt1);
		positions.Add(w_pt2);
		positions.Add(w_pt3);		
		
		Vector3 normal = Vector3.Cross(w_pt2  - w_pt1, w_pt3 - w_pt1);
		normal = normal.normalized;
		
		normals.Add(normal);
		normals.Add(normal);
		normals.Add(normal);
		
		// Vertices are never shared, so the indices simply count up from 0, three per triangle.
		indexBuffer.Add(currentTriNumber++);
		indexBuffer.Add(currentTriNumber++);
		indexBuffer.Add(currentTriNumber++);
		
		RebuildMesh();
	}	
	
	public void Clear()
	{
		currentTriNumber = 0;
		indexBuffer.Clear();
		positions.Clear();
		uvs.Clear();
		normals.Clear();
	}
	
	private void RebuildMesh()
	{
		meshFilter.mesh.Clear();		
		meshFilter.mesh.vertices = positions.ToArray();
		meshFilter.mesh.uv = uvs.ToArray();
		meshFilter.mesh.normals = normals.ToArray();
		meshFilter.mesh.triangles = indexBuffer.ToArray();
	}	
}
