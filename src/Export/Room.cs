/*
 * Exports a room as a group. The constructor picks floor, ceiling and roof image names from their
 * texture bundles and finds the floor's center. That center becomes the room's Position, so
 * children measure their offsets from it. Export writes the children, then the room entry with
 * triangle lists for whichever surfaces are shown, their vertices relative to that center.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Dranonor.Export
{
	/// <summary>
	/// 房间
	/// </summary>
	public class Room : BaseGroup
	{
        private Dranonor.Room uRoom;
        private List<Vector3> mPointsPosList = new List<Vector3>();
		private Vector3 roomPosition;
		/// <summary>
		/// Defaults used when a surface has no texture bundle id.
		/// </summary>
		private string floorImageName = "FloorDefault.jpg";
		private string ceilingImageName = "CeilingDefault.jpg";
		private string roofImageName = "RoofDefault.jpg";
		private Vector3 center = Vector3.zero;
		private Vector3 offset;
		/// <summary>
		/// Added to ceiling and roof vertex heights; the floor stays at 0.
		/// </summary>
		public float Height = 0.0f;
        public override Vector3 Position
        {
            get
            {
                return center;
            }
        }
		public Room(BaseObject obj,BaseClass pt) : base(obj, pt)
		{
            uRoom = obj as Dranonor.Room;
            if (!string.IsNullOrEmpty(uRoom.name))
            {
                name = uRoom.name;
            }

            roomPosition = uRoom.transform.position;

			string bundleId = uRoom.GetFloor().TextureBundleID;
			if(!string.IsNullOrEmpty(bundleId))
			{
				// GetImageName returns null when no bundle matches the id.
				floorImageName = GetImageName (bundleId);
			}
			bundleId = uRoom.GetCeiling().TextureBundleID;
			if (!string.IsNullOrEmpty(bundleId))
			{
				ceilingImageName = GetImageName (bundleId);
			}
			bundleId = uRoom.GetRoof().TextureBundleID;
			if (!string.IsNullOrEmpty(bundleId))
			{
				roofImageName = GetImageName (bundleId);
			}

			Mesh floorMesh = uRoom.GetFloor().GetComponent<MeshFilter> ().mesh;
			Vector3[] vertices = floorMesh.vertices;
			for(int i = 0;i < vertices.Length; ++ i)
			{
				center += vertices [i];
			}
			// This is the mean of the floor mesh's local vertices, moved into world space. E.g.
			// corners (0,0,0), (4,0,0), (4,0,2), (0,0,2) with the room at (10,0,5) give (12,0,6).
			center /= vertices.Length;
			center += roomPosition;
			offset = center - Parent.Position;
			// The offset is horizontal only, with z flipped like the vertex data.
			offset.y = 0.0f;
			offset.z = -offset.z;
		}

		// 获取纹理贴图替换字段
		private string GetImageName(string bundleId)
		{
            BundleObj bundleObj = BundleLibrary.Instance.FindBundleObj(bundleId);
			if (bundleObj != null) {
				// titleKey wins over title when set, and either gets ".jpg" appended.
				if (string.IsNullOrEmpty (bundleObj.titleKey)) {
					return bundleObj.title + ".jpg";
				} else {
					return bundleObj.titleKey + ".jpg";
				}
			}
            return null;
		}

        // 判断物体是否在房间内
		public bool Contian(BaseObject obj)
		{
			return uRoom.ContainPoint (obj.transform.position);
		}

		// 获得地面数据
		private void GetFloorExportInfo(ref JsonData data)
		{
			Mesh floorMesh = uRoom.GetFloor().GetComponent<MeshFilter> ().mesh;
			GetMeshExportInfo (floorMesh, 0.0f, false, ref data);
		}

		// 获得天花板数据
		private void GetCeilingExportInfo(ref JsonData data)
		{
			Mesh mesh = uRoom.GetCeiling().GetComponent<MeshFilter> ().mesh;
			GetMeshExportInfo (mesh, Height, true,ref data);
		}

		// 获得屋顶数据
		private void GetRoofExportInfo(ref JsonData data)
		{
			Mesh mesh = uRoom.GetRoof().GetComponent<MeshFilter> ().mesh;
			GetMeshExportInfo (mesh, Height, false,ref data);
		}

		// 解算模型数据
		private void GetMeshExportInfo(Mesh mesh, float height, bool reverse, ref JsonData data)
		{
			Vector3[] vertices = mesh.vertices;
			Vector3[] normals = mesh.normals;
			Vector2[] uvs = mesh.uv;
			int[] triangles = mesh.triangles;
			Vector3 basePos = Parent.Position;
			
			// Walking the index array backwards reverses each triangle's winding to match the z
			// flip below. It emits a flat list of three vertices per triangle.
			for (int i = triangles.Length - 1; i > -1; --i)
			{
                JsonData vertexData = new JsonData();
                JsonData posData = new JsonData();
                JsonData normalData = new JsonData();
                JsonData texCoordData = new JsonData();
				int index = triangles[i];
				Vector3 vertice = vertices[index];
				Vector3 normal = normals[index];
				Vector2 texCoord = uvs[index];
				vertice = vertice + roomPosition;
				// Vertices become relative to the room center, which the entry's offset places.
				vertice = vertice - center;

				posData.Add(Util.GetfloatFixedTo(vertice.x));
				posData.Add(Util.GetfloatFixedTo(vertice.y + height));
				posData.Add(Util.GetfloatFixedTo(-vertice.z));
				vertexData["pos"] = posData;

				normalData.Add(Util.GetfloatFixedTo(normal[0]));
				normalData.Add(Util.GetfloatFixedTo(normal[1]));
				normalData.Add(Util.GetfloatFixedTo(normal[2]));
				vertexData["normal"] = normalData;

				// E.g. uv (0.25, 0.75) becomes (-0.75, 0.25).
				texCoordData.Add(Util.GetfloatFixedTo(-(1.0f - texCoord[0])));
				texCoordData.Add(Util.GetfloatFixedTo(1.0f - texCoord[1]));
				vertexData["textureCoord"] = texCoordData;

                data.Add(vertexData);
			}
		}
		public void ExportChildren(ref JsonData data)
		{
			for (int i = 0; i < mChildrenList.Count; ++i)
			{
				BaseClass chidren = mChildrenList [i];
				chidren.Export (ref data);
			}
		}
		public override void Export(ref JsonData data)
		{
            // 组信息
			JsonData roomData = new JsonData();
			// base.Export fills only roomData. The children below are written as separate entries
			// in data even when the room entry itself is skipped.
			base.Export(ref roomData);

			// 添加孩子
			ExportChildren (ref data);

            // 扩展信息
			roomData[ExportDataKeys.SHAPECLASS] = "房间";
			roomData["_OFFSET_"] = Util.ChangeVector3ToListF(offset);

			JsonData vertexData = new JsonData();
			JsonData floorVertex = new JsonData();
			JsonData ceilingVertex = new JsonData();
			JsonData roofVertex = new JsonData();

			if (uRoom.GetFloor ().StateShow) {
				GetFloorExportInfo (ref floorVertex);
				vertexData ["_ROOMPOINTLIST_"] = floorVertex;
			}

			if (uRoom.GetCeiling ().StateShow) {
				GetCeilingExportInfo (ref ceilingVertex);
				vertexData ["_ROOMCEILINGPOINTLIST_"] = ceilingVertex;
			}

			if (uRoom.GetRoof ().StateShow) {
				GetRoofExportInfo (ref roofVertex);
				vertexData["roofPointList"] = roofVertex;
			}
				
			vertexData["CUSTOMROOMFLOORIMAGE"] = floorImageName;
			vertexData["CUSTOMROOMFLOORIMAGESIZE"] = "600*600";
			vertexData["roofImage"] = roofImageName;
			vertexData["CUSTOMROOMCEILINGIMAGE"] = ceilingImageName;
			roomData["_EXTEND_"] = vertexData;

			// The room entry is kept only if at least one of floor, ceiling or roof is shown.
			if (uRoom.GetFloor ().StateShow || uRoom.GetCeiling ().StateShow || uRoom.GetRoof ().StateShow) {
					data [ID] = roomData;
			}
		}
	}
}
