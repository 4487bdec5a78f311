using System;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Markup;

// アセンブリに関する一般情報は以下の属性セットをとおして制御されます。
// アセンブリに関連付けられている情報を変更するには、
// これらの属性値を変更してください。
[assembly: AssemblyTitle("Lib_FaceMatching")]
[assembly: AssemblyDescription("FaceMatchingLib")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Lorvolin Corporation")]
[assembly: AssemblyProduct("Lib_FaceMatching")]
[assembly: AssemblyCopyright("Copyright © Lorvolin Corporation 2016")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// ComVisible を false に設定すると、その型はこのアセンブリ内で COM コンポーネントから 
// 参照不可能になります。COM からこのアセンブリ内の型にアクセスする場合は、
// その型の ComVisible 属性を true に設定してください。
[assembly: ComVisible(false)]

// 次の GUID は、このプロジェクトが COM に公開される場合の、typelib の ID です
[assembly: Guid("d0a493f1-5476-4f98-b240-22f7a3dfe43f")]

// アセンブリのバージョン情報は次の 4 つの値で構成されています:
//
//      メジャー バージョン
//      マイナー バージョン 
//      ビルド番号
//      Revision
//
[assembly: AssemblyVersion("4.1.0.0")]
[assembly: AssemblyFileVersion("4.1.0.0")]

// 人物登録 (PersonRegist.exe) uses the face data list and the certificate check
[assembly: InternalsVisibleTo("PersonRegist")]

// XAMLリソースディクショナリで使用されるデフォルトのテーマスタイルを定義します。
[assembly: ThemeInfo(
    //テーマ固有のリソースディクショナリが配置される場所
    //(リソースが見つからない場合はページからの検索に使用される, または
    // アプリケーションリソースファイルには使用されない) 場所
    ResourceDictionaryLocation.None, 
    //汎用リソース ディクショナリが配置されている場所
    //(リソースが、ページ、
    // あるいはアプリケーションのリソース内に見つからない場合に使用される場所)
    ResourceDictionaryLocation.SourceAssembly
)]
