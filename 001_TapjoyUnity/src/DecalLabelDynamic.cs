/*
 * Projects a text label as a decal onto this object's mesh. Start instantiates the decals prefab,
 * puts its DS_Decals under this transform and creates the decal mesh and cutter. Each frame, once
 * the DecalLabelRenderer instance exists, a changed Text or Scale with a set Position makes the
 * renderer draw the text into a RenderTexture and pass it to AddDecalProjector. That callback
 * turns the pixels into a tinted texture, swaps in a new material, replaces the single projector
 * and rebuilds the decal mesh at Position.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Edelweiss.DecalSystem;	// To use the decal system framework.


public class DecalLabelDynamic : MonoBehaviour {

    public Color32 Color;
    public string Text;
    public float Scale = 0.2f;
    public float Depth = 1.2f;
    public Transform Position;
    public GameObject decalsPrefab;
    private DS_Decals m_Decals;

    /// <summary>
    /// Holds at most one projector, because each new render removes the previous one first.
    /// </summary>
    private List<DecalProjector> m_DecalProjectors = new List<DecalProjector>();
    private Matrix4x4 m_WorldToDecalsMatrix;
    private DecalsMesh m_DecalsMesh;
    private DecalsMeshCutter m_DecalsMeshCutter;
    /// <summary>
    /// Values of the last render; Update compares against them so the text is not rendered again
    /// every frame.
    /// </summary>
    private string lastText;
    private float lastScale;
    private Material material;
    private int m_UVRectangleIndex;
    private float decalProjectorOffset = 0.5f;
    /// <summary>
    /// Replaced on each render by a size derived from the texture and Scale.
    /// </summary>
    private Vector3 decalScale = new Vector3(20.2f, 20f, 20.2f);
    private float cullingAngle = 180f;
    private float meshOffset = 0.001f;

    // Use this for initialization
    void Start () 
    {
        GameObject go = Instantiate(decalsPrefab) as GameObject;
        m_Decals = go.GetComponentInChildren<DS_Decals>();
        m_Decals.transform.parent = transform;
        m_Decals.transform.localPosition = Vector3.zero;
        m_Decals.transform.localScale = Vector3.one;

        if(m_Decals == null)
            Debug.LogError("The 'decalsPrefab' does not contain a 'DS_Decals' instance!");
        else
        {
            m_DecalsMesh = new DecalsMesh(m_Decals);
            m_DecalsMeshCutter = new DecalsMeshCutter();
            m_WorldToDecalsMatrix = m_Decals.CachedTransform.worldToLocalMatrix;
        }

    }

    // Update is called once per frame
    void Update () 
    {
        if(DecalLabelRenderer.Instance() != null)
        {
            if(!Text.Equals(lastText) || lastScale != Scale)
            {
                if(Position != null)
                {
                    // Recorded only when Position is set, so without it the change is retried on
                    // later frames.
                    lastText = Text;
                    lastScale = Scale;

                    var rend = DecalLabelRenderer.Instance();
                    if(rend != null)
                    {
                        rend.RenderText(Text, AddDecalProjector);
                    }
                }
            }

        }
    }

    private void AddDecalProjector(RenderTexture rt)
    {
        Texture2D tex = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
        // ReadPixels reads from the active RenderTexture, so it is made active for the copy and
        // cleared afterwards.
        RenderTexture.active = rt;
        tex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        tex.Apply();
        RenderTexture.active = null;

        Color32[] pix = tex.GetPixels32();
        for(int i = 0; i < pix.Length; ++i)
        {
            // The rendered text's red channel becomes alpha and the colour becomes Color. Example:
            // a white text pixel with red 255 turns fully opaque in Color, while a black
            // background pixel with red 0 turns transparent.
            pix[i].a = pix[i].r;
            pix[i].r = Color.r;
            pix[i].g = Color.g;
            pix[i].b = Color.b;
        }

        tex.SetPixels32(pix);
        tex.Apply(false);

        Material nm = new Material(m_Decals.CurrentMaterial);
        nm.mainTexture = tex;

        // The previous material and its texture are destroyed so that repeated renders do not keep
        // creating new ones.
        if(material != null)
        {
            Destroy(material.mainTexture);
            Destroy(material);
        }
        material = nm;

        m_Decals.CurrentMaterial = material;

        // Example: a 256 by 64 texture with Scale 0.2 gives a decal of 51.2 by 12.8 units, with
        // Depth as the projection depth.
        decalScale = new Vector3(tex.width * Scale, Depth, tex.height * Scale);
        Transform t = Position;

        //remove the old object
        if(m_DecalProjectors.Count >= 1)
        {
            DecalProjector old = m_DecalProjectors[0];
            m_DecalProjectors.RemoveAt(0);
            m_DecalsMesh.RemoveProjector(old);
        }

        Vector3 position = t.transform.position;
        Vector3 normal   = t.transform.up;
        Vector3 forward  = -t.transform.forward;
        // The projector looks along Position's up axis, with Position's back direction as its up.
        Quaternion rot = Quaternion.LookRotation(normal, forward);

        MeshCollider meshCollider         = GetComponent<MeshCollider>();
        MeshFilter   meshFilter           = GetComponent<MeshFilter>();
        if(meshCollider != null || meshFilter != null)
        {	
            Mesh mesh = null;
            // The collider's mesh is used when both components exist.
            if (meshCollider != null)
            {
                mesh = meshCollider.sharedMesh;
            }else if (meshFilter != null)
            {
                mesh = meshFilter.sharedMesh;
            }
        
            if(mesh != null)
            {
                // Create a decal projector and update the visuals.
                DecalProjector decalProjector = new DecalProjector(position, rot, decalScale, cullingAngle, meshOffset, m_UVRectangleIndex, m_UVRectangleIndex);
                m_DecalProjectors.Add(decalProjector); 
                m_DecalsMesh.AddProjector(decalProjector);
        
                Matrix4x4 worldToDecalsMatrix = renderer.transform.worldToLocalMatrix;
                Matrix4x4 localMatrix         = renderer.transform.localToWorldMatrix;
                // The mesh must be added before cutting, and the cut result offset, before the
                // finished mesh is handed to DS_Decals.
                m_DecalsMesh.Add(mesh, worldToDecalsMatrix, localMatrix);
                m_DecalsMeshCutter.CutDecalsPlanes(m_DecalsMesh);
                m_DecalsMesh.OffsetActiveProjectorVertices();
                m_Decals.UpdateDecalsMeshes(m_DecalsMesh);
            }
        }
    }

}
