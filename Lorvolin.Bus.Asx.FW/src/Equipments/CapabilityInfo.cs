/*
 * Holds capability data as a dictionary of items keyed by integer. Each item carries a name, a
 * version, raw data text, a dictionary of converted key/value properties and a result value. Items
 * start cleared, with empty strings, an empty property dictionary and the NoOperation result, and
 * Initialize can be called again to return an item to that state. ConvertedData and Result are
 * marked XmlIgnore, so XmlSerializer leaves them out when writing or reading an item.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Lorvolin.Bus.Asx.FW.Equipments
{
  /// <summary>
  /// Capability情報クラス
  /// </summary>
  public class CapabilityInfo
  {
    /// <summary> アイテムの辞書 </summary>
    private Dictionary<int, CapabilityInfoItem> _capabilityInfoItems;

    #region construnctor

    public CapabilityInfo() {
      // The dictionary starts empty rather than null, so callers can add items at once; the Items
      // setter can replace it, including with null.
      _capabilityInfoItems = new Dictionary<int, CapabilityInfoItem>();
    }

    #endregion

    #region public property

    /// <summary>
    /// アイテムの辞書を取得/設定する
    /// </summary>
    public Dictionary<int, CapabilityInfoItem> Items {
      get {
        return _capabilityInfoItems;
      }
      set {
        _capabilityInfoItems = value;
      }
    }

    #endregion
  }

  /// <summary>
  /// CapabilityInfo構成アイテムクラス
  /// </summary>
  public class CapabilityInfoItem
  {
    /// <summary> 名前 </summary>
    private string _dispCatalogName;

    /// <summary> バージョン </summary>
    private string _version;

    /// <summary> データ </summary>
    private string _data;

    /// <summary> 結果 </summary>
    private CapabilityCgiResult _result;

  /// <summary> プロパティ情報(辞書形式) </summary>
    private Dictionary <string,string>  _convertedData = new Dictionary<string,string>();

    #region construnctor

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CapabilityInfoItem() {
      Initialize();
    }

    #endregion

    #region publich method

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize() {
      _result = CapabilityCgiResult.NoOperation;
      _version = string.Empty;
      _dispCatalogName = string.Empty;
      // Clear empties the current dictionary object in place, so any caller holding a reference
      // obtained from ConvertedData sees it emptied too. If the setter stored null, this call
      // throws.
      _convertedData.Clear();
      _data = string.Empty;
    } 
    
    #endregion

    #region public property

    /// <summary>
    /// 名前を取得/設定する
    /// </summary>
    public string Name {
      get {
        return _dispCatalogName;
      }
      set {
        _dispCatalogName = value;
      }
    }

    /// <summary>
    /// バージョンを取得/設定する
    /// </summary>
    public string Version {
      get {
        return _version;
      }
      set {
        _version = value;
      }
    }

    /// <summary>
    /// データを取得/設定する
    /// </summary>
    public string Data {
      get {
        return _data;
      }
      set {
        _data = value;
      }
    }

    /// <summary>
    /// 変換データ(辞書)を取得/設定する
    /// </summary>
    [XmlIgnore]
    public Dictionary<string, string> ConvertedData {
      get {
        return _convertedData;
      }
      set {
        _convertedData = value;
      }
    }

    /// <summary>
    /// 結果を取得/設定する
    /// </summary>
    [XmlIgnore]
    public CapabilityCgiResult Result {
      get {
        return _result;
      }
      set {
        _result = value;
      }
    }
    #endregion
  }
}
