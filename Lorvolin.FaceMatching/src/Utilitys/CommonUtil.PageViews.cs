/*
 * Applies the registered license category to the face-matching search, face-detection search and
 * age report page views by enabling or disabling their buttons and showing or hiding their
 * enableFrame overlays. It also reads a server's maximum registration count. Each of the three
 * setter methods reads the registered key info from the LicenceKeyManage singleton and switches on
 * its Category. changePage runs the matching setter over every view held in _fmViewList,
 * _fdViewList and _arViewList, then clears and nulls each collection. GetServerMaxRegist posts a
 * system-info request and passes the rtalarm.maxregist value to SetMaxRegist.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Codeplex.Data;
using Genetec.Sdk;
using Lorvolin.FaceMatching.Pages;

namespace Lorvolin.FaceMatching.Utilitys
{
	/// <summary>
	/// 共通関数群定義クラス
	/// </summary>
	public static partial class CommonUtil
	{
		#region 動的インスタンスパラメータ
		/// <summary>
		/// KnowWhoサーバを利用するか(連携しないモード２つ、連携するモード１つの計３モード)
		/// </summary>
		public static bool IsKnowWhoServerEnabled { get; set; }

		/// <summary>
		/// ライセンス設定：L/M/Sによって画面の操作可能／不可を設定する(検証用途)
		/// </summary>
		public static void setFaceMatchingEventSearchPageViewControls(FaceMatchingEventSearchPageView target)
		{
			// Category alone decides the outcome. AppLicense and Advanced give the same unlocked
			// state, and every other category locks the page.
			RegistKeyInfoMain cpData = LicenceKeyManage.Instance.RegistKeyInfoMainRegisted;
			// 事前にライセンスキーが判定されているので、こちらで再度判定はしない
			switch( cpData.Category ) {
				case CompatModelCategory.AppLicense: // 登録されているライセンスキーがLの場合
					target.SearchButton.IsEnabled = true;
					target.uCFaceRegistButton1.IsEnabled = true;
					target.uCVisitorRegistButton1.IsEnabled = true;
					target.uCAreaRegistButton1.IsEnabled = true;
					// Hidden removes the overlay from view but still reserves its layout space,
					// unlike Collapsed.
					target.uCRtPersonSearchView1.enableFrame.Visibility = Visibility.Hidden;
					target.uCCameraTreeView1.enableFrame.Visibility = Visibility.Hidden;
					break;
				case CompatModelCategory.Advanced: // 登録されているライセンスキーがAUGの場合
					target.SearchButton.IsEnabled = true;
					target.uCFaceRegistButton1.IsEnabled = true;
					target.uCVisitorRegistButton1.IsEnabled = true;
					target.uCAreaRegistButton1.IsEnabled = true;
					target.uCRtPersonSearchView1.enableFrame.Visibility = Visibility.Hidden;
					target.uCCameraTreeView1.enableFrame.Visibility = Visibility.Hidden;
					break;
				// Any category not listed above falls here, so an unrecognized category leaves the
				// search and registration buttons disabled and the overlays visible.
				default:
					target.SearchButton.IsEnabled = false;
					target.uCFaceRegistButton1.IsEnabled = false;
					target.uCVisitorRegistButton1.IsEnabled = false;
					target.uCAreaRegistButton1.IsEnabled = false;
					target.uCRtPersonSearchView1.enableFrame.Visibility = Visibility.Visible;
					target.uCCameraTreeView1.enableFrame.Visibility = Visibility.Visible;
					break;
			}
		}

		/// <summary>
		/// ライセンス設定：L/M/Sによって画面の操作可能／不可を設定する(検証用途)
		/// </summary>
		public static void setFaceDetectionSearchPageViewControls(FaceDetectionSearchPageView target)
		{
			RegistKeyInfoMain cpData = LicenceKeyManage.Instance.RegistKeyInfoMainRegisted;
			// 事前にライセンスキーが判定されているので、こちらで再度判定はしない
			switch( cpData.Category ) {
				case CompatModelCategory.AppLicense: // 登録されているライセンスキーがLの場合
					target.SearchButton.IsEnabled = true;
					target.uCFaceRegistButton1.IsEnabled = true;
					target.uCVisitorRegistButton1.IsEnabled = true;
					target.uCAreaRegistButton1.IsEnabled = true;
					// Same rules as the event search page, but this page's person view is
					// uCPersonSearchView1 rather than uCRtPersonSearchView1.
					target.uCPersonSearchView1.enableFrame.Visibility = Visibility.Hidden;
					target.uCCameraTreeView1.enableFrame.Visibility = Visibility.Hidden;
					break;
				case CompatModelCategory.Advanced: // 登録されているライセンスキーがAUGの場合
					target.SearchButton.IsEnabled = true;
					target.uCFaceRegistButton1.IsEnabled = true;
					target.uCVisitorRegistButton1.IsEnabled = true;
					target.uCAreaRegistButton1.IsEnabled = true;
					target.uCPersonSearchView1.enableFrame.Visibility = Visibility.Hidden;
					target.uCCameraTreeView1.enableFrame.Visibility = Visibility.Hidden;
					break;
				default:
					target.SearchButton.IsEnabled = false;
					target.uCFaceRegistButton1.IsEnabled = false;
					target.uCVisitorRegistButton1.IsEnabled = false;
					target.uCAreaRegistButton1.IsEnabled = false;
					target.uCPersonSearchView1.enableFrame.Visibility = Visibility.Visible;
					target.uCCameraTreeView1.enableFrame.Visibility = Visibility.Visible;
					break;
			}
		}

		/// <summary>
		/// ライセンス設定：L/M/Sによって画面の操作可能／不可を設定する
		/// </summary>
		public static void setAgeReportPageViewControls(AgeReportPageView target)
		{
			// The age report page has only the search button and the camera tree overlay to
			// toggle.
			RegistKeyInfoMain cpData = LicenceKeyManage.Instance.RegistKeyInfoMainRegisted;
			// 事前にライセンスキーが判定されているので、こちらで再度判定はしない
			switch( cpData.Category ) {
				case CompatModelCategory.AppLicense: // 登録されているライセンスキーがLの場合
					target.SearchButton.IsEnabled = true;
					target.uCCameraTreeView1.enableFrame.Visibility = Visibility.Hidden;
					break;
				case CompatModelCategory.Advanced: // 登録されているライセンスキーがAUGの場合
					target.SearchButton.IsEnabled = true;
					target.uCCameraTreeView1.enableFrame.Visibility = Visibility.Hidden;
					break;
				default:
					target.SearchButton.IsEnabled = false;
					target.uCCameraTreeView1.enableFrame.Visibility = Visibility.Visible;
					break;
			}
		}

		/// <summary>
		/// Re-applies the current license category to every pending view of the three kinds. A list
		/// that is already null is skipped.
		/// </summary>
		public static void changePage()
		{
			if( _fmViewList != null ) {
				foreach( KeyValuePair<string, FaceMatchingEventSearchPageView> wrkValue in _fmViewList ) {
					setFaceMatchingEventSearchPageViewControls(wrkValue.Value);
				}
				// The list is emptied and released after its views are updated, so a second call
				// does nothing until the list is assigned again.
				_fmViewList.Clear();
				_fmViewList = null;
			}

			if( _fdViewList != null ) {
				foreach( KeyValuePair<string, FaceDetectionSearchPageView> wrkValue in _fdViewList ) {
					setFaceDetectionSearchPageViewControls(wrkValue.Value);
				}
				_fdViewList.Clear();
				_fdViewList = null;
			}

			if( _arViewList != null ) {
				foreach( KeyValuePair<string, AgeReportPageView> wrkValue in _arViewList ) {
					setAgeReportPageViewControls(wrkValue.Value);
				}
				_arViewList.Clear();
				_arViewList = null;
			}
		}
		#endregion 動的インスタンスパラメータ

		/// <summary>
		/// ユーザ名を保持
		/// </summary>
		public static string OperationUserName { get; set; }

		/// <summary>
		/// SystemInfoから取得した最大検索対象数をCommonUtilに格納（設定変更発生時を想定）
		/// </summary>
		public static bool GetServerMaxRegist(string IpAddr, string Port, int ifver = 0)
		{
			bool rtn = false;
			try {
				// An ifver of 0 means the version is unknown, so it is fetched from the server
				// first. A caller that already knows the version can pass it and avoid that extra
				// request.
				if( 0 == ifver )
					ifver = GetServerVersion(IpAddr, Port);
				// Servers below FMVER_INT_VER5_00 get no request at all, and the method returns
				// false.
				if( ifver >= FMVER_INT_VER5_00 ) {
					JsonUtil netClient = new JsonUtil();
					InterfaceHeader xHeader = new InterfaceHeader();
					dynamic dataJson = new DynamicJson();
					dataJson.node_type = "0";
					dataJson.check_key = JsonUtil.GetCheckKey();
					
					string XdataStr = netClient.PostJson(GetInterfaceUrl(ParameterInfo.KEY2_GET_SYSTEM_INFO, IpAddr, Port), dataJson.ToString(), xHeader);
					// PostJson fills xHeader, and only the first status entry is checked against
					// RES_OK.
					if( FaceMatchingConst.RES_OK == xHeader.XStatus[0] ) {
						if( !string.IsNullOrEmpty(XdataStr) ) {
							dynamic set_json = DynamicJson.Parse(XdataStr);
							foreach( var item in set_json.system_info ) {
								// The first entry whose key matches is used and the loop stops, so
								// any later duplicate keys are ignored.
								if( item.key == "rtalarm.maxregist" ) {
									SetMaxRegist(item.val);
									rtn = true;
									break;
								}
							}
						}
					}
					// The result is true only if the key was found and passed to SetMaxRegist. A
					// non-OK status, an empty body or a missing key returns false.
					return rtn;
				}
			} catch( Exception ) {
			}
			// Reached for old server versions or after a caught exception. Errors are swallowed,
			// so the caller sees only false.
			return rtn;
		}

	}
}
