using System;
using System.Runtime.Serialization;

namespace Lorvolin.Bus.Asx.FW.SocketLib
{
    /// <summary>
    /// 受信待機中に設定の変更が行なわれたことを表す例外です。
    /// </summary>
    [Serializable()]
    public class SocketSettingAccessViolateException : Exception , ISerializable
	{
		#region メンバ変数
			/// <summary>アクセス違反設定プロパティ名 </summary>
			private string _accessViolationPropertyName;
		#endregion

		#region コンストラクタ
			/// <summary>
			/// SocketSettingAccessViolateException を作成します。
			/// </summary>
		    public SocketSettingAccessViolateException() : base()
			{
			}	

			/// <summary>指定したアクセス違反設定プロパティ名から SocketSettingAccessViolateException を作成します。 </summary>
			/// <param name="accessViolationPropertyName">アクセス違反設定プロパティ名</param>
			public SocketSettingAccessViolateException(string accessViolationPropertyName): base(string.Format("受信待機中に設定（{0}）の変更が行なわれました。",accessViolationPropertyName))
				{
					// The property name is kept separately so handlers can tell which setting was
					// changed while receiving, without parsing the message.
					this._accessViolationPropertyName = accessViolationPropertyName;
				}

			/// <summary>SocketSettingAccessViolateException を作成します。 </summary>
			/// <param name="accessViolationPropertyName">アクセス違反設定プロパティ名</param> 
			/// <param name="innerException">例外の原因。</param>
            public SocketSettingAccessViolateException(string accessViolationPropertyName, Exception innerException)
                : base(string.Format("受信待機中に設定（{0}）の変更が行なわれました。", accessViolationPropertyName), innerException)
				{
					// Same as the single-argument form, with the underlying cause kept as
					// InnerException.
					this._accessViolationPropertyName = accessViolationPropertyName;
				}		
			
			/// <summary>
			/// 指定したプロパティを使用して、SocketSettingAccessViolateException クラスを初期化します。
			/// </summary>
			/// <param name="info">スローされる例外に関するシリアル化されたオブジェクト データを格納する SerializationInfo。</param> 
			/// <param name="context">転送元または転送先に関するコンテキスト情報を保存する StreamingContext。</param><exception cref="T:System.ArgumentNullException">info パラメータは NULL 参照 (Visual Basic の場合は Nothing) です。</exception><exception cref="T:System.Runtime.Serialization.SerializationException">クラス名が NULL か、または HResult が 0 (ゼロ) です。</exception>
		    protected SocketSettingAccessViolateException(SerializationInfo info, StreamingContext context): base(info, context)
			{
			}	
		#endregion

		#region プロパティ
		/// <summary>
		/// アクセス違反設定プロパティ名
		/// </summary>
		public string AccessViolationPropertyName
		{
			// Null after the parameterless or deserialization constructor, because neither of
			// those sets the field.
			get{return this._accessViolationPropertyName;}
		}	
		#endregion						

		#region メソッド
			/// <summary>
			/// SerializationInfo に、スローされる例外に関するシリアル化されたオブジェクト データと、呼び出し元に対する StreamingContext を格納します。			
			/// </summary>
			/// <param name="info">シリアル化されたオブジェクト データを格納する SerializationInfo。info が null の場合は何も行いません。</param>
			/// <param name="context">転送元または転送先に関するコンテキスト情報を保存する StreamingContext。</param>
			[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
			public override void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				// A null info is ignored quietly instead of throwing ArgumentNullException.
				if(info != null)
				{
					// The name is written under this key, but the deserialization constructor does
					// not read it back, so it is null after a round trip.
					info.AddValue("AccessViolationPropertyName", this._accessViolationPropertyName);
					base.GetObjectData(info, context);
				}
			}
		#endregion
	}

}	//end of namespace
