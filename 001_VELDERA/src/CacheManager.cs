/*
 * Holds per-session values shared across managers, such as the activityId and mapId used when
 * uploading layouts, and sets storage paths under persistentDataPath in Init.
 */
using VELDERA;
using System.IO;
using common;
using Newtonsoft.Json;
using UnityEngine.UI;
using UnityEngine;

public class CacheManager :MonoSingleton<CacheManager> 
{
	public RspServerMapConfig serverMapConfig;
	/// <summary>
	/// 工作室当前场景布局保存目录
	/// </summary>
	public string studioFileStoragePath;
	/// <summary>
	/// 模型截图保存目录
	/// </summary>
	public string modleTexturePath;

	public ResourceModelList resourceModelList;
	public string businessId="";
	public string activityId="";
	public string mapId="";

    public int _panelIndex=0;
	public override void Init()
	{
		base.Init();
		
		// Both paths depend on persistentDataPath, so Init must run before they are read.
		studioFileStoragePath = Path.Combine(Application.persistentDataPath, "lastOpen.json");
		modleTexturePath = Application.persistentDataPath;
		
		serverMapConfig = new RspServerMapConfig();
		
		resourceModelList = new ResourceModelList();
	}

}
