/*
 * Holds one piece of equipment's id, name, version, time info and camera list, and builds two
 * lookup tables so a camera can be found by its id or by its channel number. The constructor fills
 * both tables once from the given list, and FromId and FromChannel then only read them, returning
 * null when no list was given or nothing matches.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
namespace Lorvolin.Bus.Asx.FW.Equipments
{
	public class EquipmentKey
	{
		public EquipmentKey(int id, string name, string version, TimeInfo timeInfo, Collection<CameraKey> cameraKeys)
		{
			_id = id;
			_name = name;
			_version = version;
			_cameraKeys = cameraKeys;
			_timeInfo = timeInfo;

			// With a null list both tables stay null, so the lookups return null instead of
			// throwing.
			if( cameraKeys != null )
			{
				_fromId = new Dictionary<int, CameraKey>();
				_fromChannel = new Dictionary<int, CameraKey>();
				for( int i = 0; i < cameraKeys.Count; i++ )
				{
					// Dictionary.Add throws on a repeated key, so camera ids and channel numbers
					// must each be unique within the list.
					_fromId.Add(cameraKeys[i].CameraId, cameraKeys[i]);
					_fromChannel.Add((int)cameraKeys[i].ChannelNo, cameraKeys[i]);
				}
			}
		}

		#region · ReadOnlyProperty ·

		/// <summary>
		/// 機器ID
		/// </summary>
		public int Id
		{
			get{ return _id; }
		}

		/// <summary>
		/// 機器名称
		/// </summary>
		public string Name
		{
			get{ return _name; }
		}

		/// <summary>
		/// Version
		/// </summary>
		public string Version
		{
			get{ return _version; }
		}

		/// <summary>
		/// 時計ずれ情報
		/// </summary>
		public TimeInfo TimeInfo
		{
			get{ return _timeInfo; }
		}

		/// <summary>
		/// カメラ情報リスト
		/// </summary>
		public Collection<CameraKey> CameraKeys
		{
			get{ return _cameraKeys; }
		}

		#endregion


		#region · FromMethod ·

		/// <summary>
		/// CameraIDからカメラ情報を検索する
		/// </summary>
		public CameraKey FromId(int cameraId)
		{
			if( _fromId != null )
			{
				if( _fromId.ContainsKey(cameraId) ) return _fromId[cameraId];
			}
			return null;
		}

		/// <summary>
		/// チャネル番号からカメラ情報を検索する
		/// </summary>
		public CameraKey FromChannel(int channel)
		{
			if( _fromChannel != null )
			{
				if( _fromChannel.ContainsKey(channel) ) return _fromChannel[channel];
			}
			return null;
		}

		#endregion


		private int					_id;
		private string				_name;
		private string				_version;
		private TimeInfo			_timeInfo;
		/// <summary>
		/// The tables are built only in the constructor, so items later added to this collection
		/// cannot be found by FromId or FromChannel.
		/// </summary>
		private readonly Collection<CameraKey>				_cameraKeys;
		private Dictionary<int, CameraKey>	_fromId;
		private Dictionary<int, CameraKey>	_fromChannel;

	}
}
