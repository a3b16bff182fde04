/*
 * Exports only a room's floor as a free mesh object. The constructor picks the floor image and the
 * floor's center. Export writes one entry with the center's offset from the parent, the image, and
 * a flat list of triangle vertices relative to that center. Unlike Room, it writes no children,
 * ceiling or roof, and always writes its entry.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Dranonor.Export
{
	public class RoomInPark : BaseClass
	{
        private Dranonor.Room uRoom;
        private Vector3 roomPosition;
		private string imageName;
		private Vector3 center = Vector3.zero;
        private Vector3 offset;
        private Vector3 parentPos;
        public RoomInPark(BaseObject obj, BaseClass parent)
            : base(obj, parent)
        {
            clsId = "ManualObject";
            uRoom = obj as Dranonor.Room;
            parentPos = parent.Position;

            roomPosition = uRoom.transform.position;

            string bundleId = uRoom.GetFloor().TextureBundleID;
            if (!string.IsNullOrEmpty(bundleId))
            {
                // A bundle id that matches no bundle leaves imageName null; only an empty id uses
                // the default image.
                imageName = GetImageName(bundleId);
            }
            else
            {
                imageName = "FloorDefault.jpg";
            }

            Mesh floorMesh = uRoom.GetFloor().GetComponent<MeshFilter>().mesh;
            Vector3[] vertices = floorMesh.vertices;
            for (int i = 0; i < vertices.Length; ++i)
            {
                center += vertices[i];
            }
            // The local vertex mean is moved into world space by the room position, e.g. a local
            // mean of (2,0,1) with the room at (10,0,5) gives (12,0,6).
            center /= vertices.Length;
            center += roomPosition;

            offset = center - Parent.Position;
            // The offset drops y and flips z.
            offset.y = 0.0f;
            offset.z = -offset.z;
        }

        private string GetImageName(string bundleId)
        {
            BundleObj bundleObj = BundleLibrary.Instance.FindBundleObj(bundleId);
            if (bundleObj != null)
            {
                // Same naming rule as Room: titleKey plus ".jpg" when set, otherwise title plus
                // ".jpg".
                if (string.IsNullOrEmpty(bundleObj.titleKey))
                {
                    return bundleObj.title + ".jpg";
                }
                else
                {
                    return bundleObj.titleKey + ".jpg";
                }
            }
            return null;
        }

        public override void Export(ref JsonData data)
        {
            JsonData itemData = new JsonData();
            JsonData flexibleData = new JsonData();
            JsonData vertexData = new JsonData();
            itemData[ExportDataKeys.ID] = id;
            itemData[ExportDataKeys.NAME] = name;
            itemData[ExportDataKeys.SHAPECLASS] = clsId;
            itemData[ExportDataKeys.BELONGTO] = parent.ID;
            itemData["_OFFSET_"] = Util.ChangeVector3ToListF(offset);
            flexibleData["matImage"] = imageName;
            flexibleData["renderOperationType"] = "4";
            flexibleData["pickEnabled"] = pickedEnable;
            GetMeshPointList(ref vertexData);
            flexibleData["points"] = vertexData;
            itemData["_EXTEND_"] = flexibleData;
            data[id] = itemData; 
        }

        // 获得模型网格顶点坐标集合
        private void GetMeshPointList(ref JsonData data)
        {
            Mesh mesh = uRoom.GetFloor().GetComponent<MeshFilter>().mesh;
            Vector3[] vertices = mesh.vertices;
            Vector3[] normals = mesh.normals;
            Vector2[] uvs = mesh.uv;
            int[] ids = mesh.triangles;

            // Reading indices from the end reverses each triangle's vertex order to compensate for
            // the negated z. Every three consecutive entries form one triangle.
            for (int i = ids.Length - 1; i > -1; --i)
			{
                JsonData vertexData = new JsonData();
                JsonData posData = new JsonData();
                JsonData normalData = new JsonData();
                JsonData texCoordData = new JsonData();

                int id = ids[i];
                Vector3 vertice = vertices[id];
                Vector3 normal = normals[id];
                Vector2 texCoord = uvs[id];

                vertice = vertice + roomPosition;
                // Converts a local vertex to world space, then makes it relative to the center.
                // E.g. local (4,0,2) with the room at (10,0,5) and center (12,0,6) gives (2,0,1),
                // written as (2, 0, -1).
                vertice = vertice - center;

                posData.Add(Util.GetfloatFixedTo(vertice.x));
                posData.Add(Util.GetfloatFixedTo(vertice.y));
                posData.Add(Util.GetfloatFixedTo(-vertice.z));
                vertexData["pos"] = posData;

                normalData.Add(Util.GetfloatFixedTo(normal[0]));
                normalData.Add(Util.GetfloatFixedTo(normal[1]));
                normalData.Add(Util.GetfloatFixedTo(normal[2]));
                vertexData["normal"] = normalData;

                // u becomes -(1 - u) and v becomes 1 - v, e.g. (0, 1) gives (-1, 0).
                texCoordData.Add(Util.GetfloatFixedTo(-(1.0f - texCoord[0])));
                texCoordData.Add(Util.GetfloatFixedTo(1.0f - texCoord[1]));
                vertexData["textureCoord"] = texCoordData;

                data.Add(vertexData);
			}
        }
    }
}
