/*
 * Turns a wall mesh into per-sub-mesh vertex lists. The constructor caches the mesh arrays and the
 * parent position. The left, right and body methods then append the triangles of sub-meshes 1, 0
 * and 2 to an array the caller supplies.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor.Export
{
    public class StraightWall : BaseClass
    {
        private StraightManualWall uWall;
        private Mesh mesh;
        private Vector3[] vertices;
        private Vector3[] normals;
        private Vector2[] uvs;
        private Vector3 parentPos;

        public StraightWall(BaseObject obj, BaseClass parent) : base(obj, parent) {
            uWall = obj as StraightManualWall;
            MeshFilter meshFilter = uWall.GetComponent<MeshFilter>();
            // Without a MeshFilter the mesh stays null, and every list method adds nothing.
            if (meshFilter != null)
            {
                mesh = meshFilter.mesh;
                vertices = mesh.vertices;
                normals = mesh.normals;
                uvs = mesh.uv;
                parentPos = parent.Position;
            }
        }
        public void GetLeftPointList(ref JsonData data){
            GetSubMeshPointList(1, ref data);
        }
        public void GetRightPointList(ref JsonData data){
            GetSubMeshPointList(0, ref data);
        }
        public void GetBodyPointList(ref JsonData data){
            GetSubMeshPointList(2,ref data);
        }
        public void GetSubMeshPointList(int index, ref JsonData data)
        {
            if (mesh == null)
            {
                return;
            }
            int[] ids = mesh.GetTriangles(index);
            
            // Reversed index order flips each triangle's winding to match the negated z.
            for (int i = ids.Length - 1; i > -1; --i)
			{
                int id = ids[i];
                JsonData vertexData = new JsonData();
                JsonData posData = new JsonData();
                JsonData normalData = new JsonData();
                JsonData texCoordData = new JsonData();
                // Computes local vertex minus parent position plus wall position. E.g. vertex
                // (1,2,3), parent (10,0,0) and wall (12,0,4) give (3,2,7), written as (3, 2, -7).
                posData.Add(Util.GetfloatFixedTo(vertices[id].x - parentPos.x + Position.x));
                posData.Add(Util.GetfloatFixedTo(vertices[id].y - parentPos.y + Position.y));
                posData.Add(Util.GetfloatFixedTo(-(vertices[id].z - parentPos.z + Position.z)));
                vertexData["pos"] = posData;

                normalData.Add(Util.GetfloatFixedTo(normals[id].x));
                normalData.Add(Util.GetfloatFixedTo(normals[id].y));
                // Normals get the same z flip as positions.
                normalData.Add(Util.GetfloatFixedTo(-normals[id].z));
                vertexData["normal"] = normalData;

                // Same UV mapping as the room exports: (0.25, 0.75) becomes (-0.75, 0.25).
                texCoordData.Add(Util.GetfloatFixedTo(-(1.0f - uvs[id].x)));
                texCoordData.Add(Util.GetfloatFixedTo(1.0f - uvs[id].y));
                vertexData["textureCoord"] = texCoordData;

                data.Add(vertexData);
            }
        }
    }

}
