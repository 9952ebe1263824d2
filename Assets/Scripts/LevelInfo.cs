/*
 * Defines the serializable data for one level: grid size, per-cell type, tile and colour lists,
 * the win target with star score thresholds, and lists of placed board elements such as spawners,
 * paths and conveyors. LevelInfo stores all of this as JSON through LitJson's JsonMapper. Save
 * passes straight to SaveToJson, which writes to a file. Load reads a file, and GetLevelInfo reads
 * a TextAsset from Resources. Both hand the text to LoadFromJson for parsing, so reading and
 * writing here use only the JSON form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using LitJson;
using UnityEngine;

/// <summary>
/// 关卡目标.
/// </summary>
[XmlRoot("LevelTarget")]
[Serializable]
public class LevelTarget
{
    public LevelTargetType m_TargetType;  //关卡目标类型
    public int m_Fairies;                 //需要小精灵数
    public int m_IceCream;                //需要冰淇淋数
    public int m_Cookie;                  //需要饼干数
    public int m_Moves;                   //限定步数
    public int m_Star1;                   //一星分数
    public int m_Star2;                   //二星分数
    public int m_Star3;                   //三星分数
    public List<int> m_TypeNeed = new List<int>();      //需要的图标
    public List<int> m_Quantity = new List<int>();        //需要的数量
}
/// <summary>
/// 鱼
/// </summary>
[XmlRoot("FishInfo")]
[Serializable]
public class FishInfo
{
    public int col;
    public int row;
    public int width;
    public int height;
}
/// <summary>
/// 路径
/// </summary>
[XmlRoot("WayInfo")]
[Serializable]
public class WayInfo
{
    public int col;
    public int row;
    public int id;
    public bool isout;
    public bool visible; // 显示标志
}
/// <summary>
/// 出生点
/// </summary>
[XmlRoot("SpawnerInfo")]
[Serializable]
public class SpawnerInfo
{
    public int col;  //列
    public int row;  //行
    public int id;   //拉取鱼的id
}
/// <summary>
/// 保存区
/// </summary>
[Serializable]
public class SaveZoneInfo
{
    public int col;
    public int row;
    public int id;   //保存id
}
/// <summary>
/// 传送带
/// </summary>
[Serializable]
public class ConvayorInfo
{
    public int col;  
    public int row;  
    public int prev;
    public int next;
}
/// <summary>
/// 召唤区
/// </summary>
[Serializable]
public class StartBoostInfo
{
    public int col;
    public int row;
    public int type;       // 0: lineboost
    public int direction;
}
/// <summary>
/// 关卡配置信息.
/// </summary>
[XmlRoot("LevelInfo")]
[Serializable]
public class LevelInfo
{
    public int m_ID = 1;                    //ID
    public int m_Width = 9;                 //宽度
    public int m_Height = 9;                //高度
    //单元格元素
    public List<CellType> m_CellType = new List<CellType>();
    //瓷砖类型
    public List<TileType> m_TileType = new List<TileType>();
    //上层瓷砖类型
    public List<UpperTileType> m_UpperTileType = new List<UpperTileType>();
    //棋子颜色
    public List<int> m_TileColor = new List<int>();
    //关卡目标
    public LevelTarget m_LevelTarget = new LevelTarget();
    public List<FishInfo> m_FishLish = new List<FishInfo>();
    public List<WayInfo> m_WayList = new List<WayInfo>();  //路径集.
    public List<SpawnerInfo> m_SpawnerList =  new List<SpawnerInfo>();
    public List<ConvayorInfo> m_ConvayorLIst = new List<ConvayorInfo>();
    public List<SaveZoneInfo> m_SaveZoneList = new List<SaveZoneInfo>();
    public List<StartBoostInfo> m_StartBoostList  = new List<StartBoostInfo>(); //  发射器
    #region 读取和写入

    /// <summary>
    /// Writing always goes through the JSON path, so a saved file can be read back with Load.
    /// </summary>
    public void Save(string path)
    {
        SaveToJson(path);
    }
    public void SaveToJson(string path)
    {
        // File.WriteAllText replaces any existing file at path with the serialized public fields
        // of this object.
        File.WriteAllText(path, JsonMapper.ToJson(this));
    }
    public static LevelInfo LoadFromJson(string text)
    {
        // JsonMapper matches JSON keys to the public fields by name, so the text must use the same
        // field names that SaveToJson writes.
        return JsonMapper.ToObject<LevelInfo>(text);
    }
    public static LevelInfo Load(string path)
    {
        // The whole file is read into memory before parsing, and I/O errors such as a missing file
        // are thrown to the caller.
        string json = File.ReadAllText(path);
        return LoadFromJson(json);
    }
    public static LevelInfo GetLevelInfo(int level)
    {
        // The asset path is built from the level number, so level 3 is looked up as "level/3"
        // under a Resources folder.
        TextAsset ta = (TextAsset)Resources.Load("level/" + level, typeof(TextAsset));
        if (ta != null)
        {
            return LoadFromJson(ta.text);
        }
        // A missing asset yields null rather than an exception, so callers must check the result
        // before use.
        return null;
    }
    #endregion
}
