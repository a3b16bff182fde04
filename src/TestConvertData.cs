/*
 * Provides on-screen buttons that convert scene JSON and reload the results. One button converts
 * each file in the Udcb folder into RmkExport under the same base name. Another converts one scene
 * file into a timestamped file. A third loads every exported file in turn through SceneLoader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Dranonor {

public class TestConvertData: MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	/// <summary>
	/// Clears all objects before each file, so scenes load one at a time and only the last one
	/// stays; JSON loading and building must finish before the next file. Directory.GetFiles throws
	/// if RmkExport does not exist yet.
	/// </summary>
	IEnumerator LoadAllConvertedData()
	{ 
		string[] files = Directory.GetFiles(Application.dataPath + "/RmkExport/", "*.json");
		for (int i = 0; i < files.Length; i++)
		{
			ObjectManager.Instance.DestroyAllObjects();
			string file = files [i];
			print (" file =" + file);
			SceneData.jsonString = File.ReadAllText(file);//加载输出json
			yield return StartCoroutine(SceneLoader.Instance.DelayLoadJson ());
			yield return StartCoroutine(SceneLoader.Instance.DelayBuild ());
		}
		//这里好像要yield追加，不追加max纹理路径不其作用
		yield return new WaitForFixedUpdate ();
	}

	//转换UDCB数据并测试文件路径联动
	void OnGUI()
	{
		/////////////////////转换UDCB的原始数据
		if (GUI.Button(new Rect(10, Screen.height - 250, 200, 32), "ConvertUdcbData"))
		{
			var files = Directory.GetFiles(Application.dataPath + "/RoommakerData/Udcb", "*.json");
			Directory.CreateDirectory(Application.dataPath + "/RmkExport/");
			foreach (string file in files)
			{
				var udcbJsonString = File.ReadAllText(file, Encoding.UTF8);
				// A file whose whole text is "undefined" is skipped.
				if (udcbJsonString.Equals("undefined"))
					continue;
				print(" file =" + file);
				
				var convertedJsonString = Convertor.Convert(udcbJsonString);
								
				// Keeps the text before the first dot, so "a.b.json" is saved as "a.json".
				var saveName = Path.GetFileName(file).Split('.')[0]; 
				StreamWriter writer = new StreamWriter(Application.dataPath+"/RmkExport/"+saveName+".json");
				writer.WriteLine(convertedJsonString);
				writer.Close();
			}
		}

		if (GUI.Button(new Rect(10, Screen.height - 200, 200, 32), "ConvertData"))
		{
			string contents = ReadFile(Application.dataPath + "/RoommakerData/scene_01.json");
			var jsonString = Convertor.Convert(contents);

			if (!Directory.Exists(Application.dataPath + "/RmkExport/"))
				Directory.CreateDirectory(Application.dataPath + "/RmkExport/");

			// The output is named by the time to the second, such as 2000-01-01-12-00-00.json.
			var time = System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".json";
			StreamWriter writer = new StreamWriter(Application.dataPath + "/RmkExport/" + time);
			writer.WriteLine(jsonString);
			writer.Close();
		}

		if (GUI.Button (new Rect (10, Screen.height - 150, 200, 32), "LoadAllConvertedData")) {
		
			StartCoroutine (LoadAllConvertedData ());
		}


	}

	/// <summary>
	/// Reads a whole UTF-8 file and rethrows any failure as a new Exception that carries the path
	/// and the original message.
	/// </summary>
	static string ReadFile(string filePath)
	{
		try
		{
			StreamReader reader = new StreamReader(filePath, Encoding.UTF8);
			string text = reader.ReadToEnd();
			reader.Close();
			return text;
		}
		catch (Exception ex)
		{
			throw new Exception("读取文件失败:" + filePath + "," + ex.Message);
		}
	}
}
}
