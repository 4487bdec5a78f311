/*
 * Wraps one SqlConnection and one SqlTransaction that every command run through an instance
 * shares. A SqlConnection overload reads the named entry through DBConnectString, opens the
 * connection and begins the transaction at once, recording a SqlException's code in ErrorCode
 * instead of throwing. The Exec methods attach that connection and transaction to each command and
 * write its text and parameters to the SQLTRACE log before running it. The static ExecTransCommand
 * overloads run the whole cycle: connect, call back, commit, roll back and log on exceptions, and
 * disconnect in a finally block. An instance used directly needs SqlConnection first, then Commit
 * or Rollback, then Disconnect or Dispose.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Lorvolin.Bus.Asx.FW.Common;
using Lorvolin.Bus.Asx.FW.APLogLib;
using System.Text;
using System.Security;

namespace Lorvolin.Bus.Asx.FW.DBConnectionLib
{
    /// <summary>
    /// データベースコネクション管理
    /// </summary>
    /// <remarks>
    /// データベースへのコネクションを管理するクラス。
    /// このクラスはDisposeパターンを実装しています。
    /// </remarks>
    public class DBConnection : IDisposable
    {
        /// <summary>
        /// トランザクション内で実行する処理
        /// </summary>
        /// <param name="connection"></param>
        public delegate void ExecTransCommandCallback(DBConnection connection);

        /// <summary>
        /// Set by a SqlConnection call and null before one; the Exec methods pass it to commands as
        /// it stands.
        /// </summary>
        SqlConnection _conn;
        /// <summary>
        /// Begun right after the connection opens, so every command run through this instance
        /// belongs to one transaction until Commit or Rollback.
        /// </summary>
        SqlTransaction _trans;
        /// <summary>
        /// Zero means the last connect attempt raised no SqlException; each attempt resets it to 0
        /// first.
        /// </summary>
        int _errorCode = 0;

        /// <summary>
        /// エラーコード取得
        /// </summary>
        public int ErrorCode
        {
            get { return _errorCode; }
        }

        /// <summary>
        /// 指定した名前のコネクション文字列を取得する
        /// </summary>
        /// <param name="connectionName">コネクション名称</param>
        /// <returns>コネクション文字列</returns>
        /// <remarks>
        /// 呼び出し元が、コネクション文字列を取得する為にのみ存在。
        /// </remarks>
        public static SecureString GetConnectionString(string connectionName)
        {
            // Reads connection.xml anew on each call. An unknown name throws ArgumentException
            // from DBConnectString; that is not a SqlException, so it passes out of the
            // SqlConnection overloads uncaught.
            DBConnectString connectString = new DBConnectString(connectionName); 
            return connectString.ConnectionString;
        }

        /// <summary>
        /// データベースから切断します。
        /// </summary>
        public void Disconnect()
        {
            try
            {
                // Null when no connection was ever created, so Disconnect on a fresh instance does
                // nothing.
                if (_conn != null)
                {
                    // SqlClient rolls back a transaction that is still pending at Close, so
                    // uncommitted work is discarded here. The object itself is left for Dispose to
                    // release.
                    _conn.Close();
                }
            }
            catch (SqlException e)
            {
                // Errors are logged and not rethrown, so a failing Close in ExecTransCommand's
                // finally block does not replace an exception that is already propagating.
                APLog.Print("DBConnection.cs", APLog.LogLevel.Error, @"Disconnect()でエラーが発生しました。");
                APLog.Print("DBConnection.cs", APLog.LogLevel.Error, e.Message);
            }
        }

        /// <summary>
        /// データベースという名前のコネクション情報を使用してDBへ接続します。
        /// </summary>
        /// <returns>結果コード</returns>
        /// <remarks>
        /// コンストラクタで例外が発生することはありませんが、呼出し側で戻り値をチェックしてください
        /// 他のサーバの場合、Connectionの接続情報のServerを変更してお使いください。、
        /// </remarks>
        public void SqlConnection()
        {
            // Uses the Connection entry whose name attribute is Default.
            SqlConnection("Default");
        }

        /// <summary>
        /// データベースへ接続します。
        /// </summary>
        /// <param name="connectionName">接続文字列を取得するキー（DB名）</param>
        /// <returns>結果コード</returns>
        /// <remarks>
        /// コンストラクタで例外が発生することはありませんが、呼出し側で戻り値をチェックしてください
        /// </remarks>
        public void SqlConnection(string connectionName)
        {
            _errorCode = 0;
            try
            {
                // The string comes back as a SecureString and is turned back into plain text by
                // SecureStringConverter.Decode, because the SqlConnection constructor takes a
                // string.
                SecureString connectString = GetConnectionString(connectionName);
                string sqlConnectString = SecureStringConverter.Decode(connectString);

                _conn = new SqlConnection(sqlConnectString);
                _conn.Open();
                // If Open succeeds but BeginTransaction throws SqlException, _conn stays open with
                // _trans null, and Commit and Rollback then do nothing.
                _trans = _conn.BeginTransaction();
            }
            catch (SqlException e)
            {
                // Only SqlException is caught. A missing file, an unknown name or a malformed
                // string propagates to the caller with ErrorCode still 0.
                APLog.Print("DBConnection.cs", APLog.LogLevel.Error, @"Open()でエラーが発生しました。" + e.ErrorCode);
                _errorCode = e.ErrorCode;
            }
        }

        /// <summary>
        /// データベースへ接続（事前にサーバ名をパラメータ化して可変させる場合）
        /// </summary>
        /// <param name="connectionName">接続文字列を取得するキー（DB名）</param>
        /// <param name="server">変更するサーバ名</param>
        /// <returns>結果コード</returns>
        public void SqlConnection(string connectionName, string server)
        {
	        _errorCode = 0;
            try
            {
                SecureString connectString = GetConnectionString(connectionName);
                string sqlConnectString = SecureStringConverter.Decode(connectString);
                // Replaces every literal (server) in the built string with the given name; a
                // configuration without that text connects to the configured host unchanged.
                // Example: Server value (server) with server host01 gives Server=host01\ASM200.
                sqlConnectString = sqlConnectString.Replace(@"(server)", server);

		        _conn = new SqlConnection(sqlConnectString);
      	        _conn.Open();
                _trans = _conn.BeginTransaction();
            }
            catch (SqlException e)
            {
                APLog.Print("DBConnection.cs", APLog.LogLevel.Error, @"Open()でエラーが発生しました。" + e.ErrorCode);
                _errorCode = e.ErrorCode;
            }
        }

        /// <summary>
        /// SqlDataReader を返却する実行（主に select 文）
        /// </summary>
        /// <remarks>command の Connection., Transaction はこのメソッド内で用意した接続情報を設定します。</remarks>
        public SqlDataReader ExecQuery(SqlCommand command)
        {
            if (command == null) throw new ArgumentNullException("command");

            // Overwrites any connection or transaction the caller set, so the command runs on this
            // instance's connection and transaction.
            command.Connection = _conn;
            command.Transaction = _trans;

            // Logged before execution, so a statement that fails still appears in SQLTRACE.
            APLog.Print("SQLTRACE", APLog.LogLevel.Information, GetApLogString(command));

            // The reader stays open on the shared connection. The strings DBConnectString builds
            // do not enable multiple active result sets, so SqlClient refuses another command on
            // this connection until the reader is closed.
            return command.ExecuteReader();
        }

        /// <summary>
        /// ロールバック
        /// </summary>
        public void Rollback()
        {
            try
            {
                
                if (_trans != null)
                {
                    _trans.Rollback();
                }
            }
            catch (InvalidOperationException)
            {
            }
        }
        /// <summary>
        /// コミット
        /// </summary>
        public void Commit()
        {
            if (_trans != null)
            {
                // Unlike Rollback, this lets exceptions propagate. Inside ExecTransCommand a
                // failing Commit reaches the catch blocks, which then attempt Rollback.
                _trans.Commit();
            }
        }

		/// <summary>
        /// トランザクション管理処理
		/// </summary>
		/// <param name="callback"></param>
        public static void ExecTransCommand(ExecTransCommandCallback callback)
        {
            if (callback == null) throw new ArgumentNullException("callback");

            // A fresh instance per call, so each callback gets its own connection and transaction.
            DBConnection connection = new DBConnection();

            try
            {
                connection.SqlConnection();
                // On a connection failure the callback is skipped and an exception is thrown. Only
                // the three-argument overload returns the code.
                if (connection.ErrorCode == 0)
                {
                    // Everything the callback runs through connection shares one transaction;
                    // Commit is reached only if the callback returns normally.
                    callback(connection);
                    connection.Commit();
                }
                else
                {
                    throw new InvalidOperationException(@"データベースへの接続に失敗しました。ErrorCode=" + connection.ErrorCode);
                }
            }
            catch (SqlException sqlException)
            {
                // ロールバック
                connection.Rollback();
                
                // Joins Message and the text of each SqlError with |, for example msg|err1|err2,
                // so every server error of a batch is logged, not just the first.
                StringBuilder builder = new StringBuilder();
                builder.Append(sqlException.Message);
                for (int i = 0; i < sqlException.Errors.Count; i++)
                {
                    builder.Append("|").Append(sqlException.Errors[i].ToString());
                }

                APLog.Print("SQLTRACE", APLog.LogLevel.Error, builder.ToString());
                // A bare throw keeps the original stack trace; the finally block still
                // disconnects.
                throw;
            }
            catch (Exception exception)
            {
                // ロールバック
                connection.Rollback();

                // ToString includes the exception type, message and stack trace. The
                // InvalidOperationException raised for a failed connect is also rolled back,
                // logged and rethrown here.
                APLog.Print("SQLTRACE", APLog.LogLevel.Error, exception.ToString());
                throw;
            }
            finally
            {
                // Runs on success and failure alike, closing the connection whether or not Commit
                // ran.
                connection.Disconnect();
            }
        }

        /// <summary>
        /// トランザクション管理処理
        /// </summary>
        /// <param name="connectionName"></param>
        /// <param name="callback"></param>
        public static void ExecTransCommand(string connectionName, ExecTransCommandCallback callback)
        {
            if (callback == null) throw new ArgumentNullException("callback");

            DBConnection connection = new DBConnection();

            try
            {
                // The same cycle as the parameterless overload, but for the named entry in
                // connection.xml.
                connection.SqlConnection(connectionName);
                if (connection.ErrorCode == 0)
                {
                    callback(connection);
                    connection.Commit();
                }
                else
                {
                    throw new InvalidOperationException(@"データベースへの接続に失敗しました。ErrorCode=" + connection.ErrorCode);
                }
            }
            catch (SqlException sqlException)
            {
                // ロールバック
                connection.Rollback();

                StringBuilder builder = new StringBuilder();
                builder.Append(sqlException.Message);
                for (int i = 0; i < sqlException.Errors.Count; i++)
                {
                    builder.Append("|").Append(sqlException.Errors[i].ToString());
                }

                APLog.Print("SQLTRACE", APLog.LogLevel.Error, builder.ToString());
                throw;
            }
            catch (Exception exception)
            {
                // ロールバック
                connection.Rollback();

                APLog.Print("SQLTRACE", APLog.LogLevel.Error, exception.ToString());
                throw;
            }
            finally
            {
                connection.Disconnect();
            }
        }

		/// <summary>
        /// トランザクション管理処理（サーバ名変更の場合）
		/// </summary>
		/// <param name="connectionName"></param>
		/// <param name="server"></param>
		/// <param name="callback"></param>
		public static int ExecTransCommand(string connectionName, string server,ExecTransCommandCallback callback)
		{
            if (callback== null) throw new ArgumentNullException("callback");

            DBConnection connection= new DBConnection();
       
            try
            {
                // A connect failure that is not a SqlException, such as an unknown name, still
                // throws through the catch blocks below.
                connection.SqlConnection(connectionName,server);
				if(connection.ErrorCode == 0)
				{
					callback(connection);
					connection.Commit();
				}
			}
            catch (SqlException sqlException)
            {
                // ロールバック
                connection.Rollback();

                StringBuilder builder = new StringBuilder();
                builder.Append(sqlException.Message);
                for (int i = 0; i < sqlException.Errors.Count; i++)
                {
                    builder.Append("|").Append(sqlException.Errors[i].ToString());
                }

                APLog.Print("SQLTRACE", APLog.LogLevel.Error, builder.ToString());
                throw;
            }
            catch (Exception exception)
            {
                // ロールバック
                connection.Rollback();

                APLog.Print("SQLTRACE", APLog.LogLevel.Error, exception.ToString());
                throw;
            }
            finally
            {
                connection.Disconnect();
            }

            // Returns 0 after a committed callback; otherwise it returns the code a SqlException
            // set during connect. Exceptions from the callback or Commit are rethrown, so this
            // line is not reached for them.
            return connection.ErrorCode;
		}
	
        /// <summary>
        /// SqlCommand オブジェクトを使用して DELETE、INSERT あるいは UPDATE ステートメントを実行する場合
        /// </summary>
        /// <remarks>
        /// command の Connection., Transaction はこのメソッド内で用意した接続情報を設定します。
        /// </remarks>
        /// <returns>コマンドによって影響を受けた行数</returns>
        public int ExecCommand(SqlCommand command)
        {
            if (command == null) throw new ArgumentNullException("command");

            // TraceLogへ、ExecCommandで実行したSQLコマンドを記録する。
            command.Connection = _conn;
            command.Transaction = _trans;

            APLog.Print("SQLTRACE", APLog.LogLevel.Information, GetApLogString(command)); //TraceLogへのコマンドの記録

            // ExecuteNonQuery returns the affected-row count for UPDATE, INSERT and DELETE, and -1
            // for other statement types.
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// SqlCommand オブジェクトを使用して DELETE、INSERT あるいは UPDATE ステートメントを実行する場合(大きいSQLはログ出力しないバージョン)
        /// </summary>
        /// <remarks>
        /// command の Connection., Transaction はこのメソッド内で用意した接続情報を設定します。
        /// SQLのサイズが大きい場合はSQLログを出力しません。
        /// </remarks>
        /// <returns>コマンドによって影響を受けた行数</returns>
        public int ExecCommandNoLogOutput(SqlCommand command)
        {
            if (command == null) throw new ArgumentNullException("command");

            // TraceLogへ、ExecCommandで実行したSQLコマンドを記録する。
            command.Connection = _conn;
            command.Transaction = _trans;

            string str = GetApLogString(command);
            // Commands whose log text is longer than 102400 characters run without a SQLTRACE
            // entry, although the text is still built in full first. Example: 102400 characters
            // are logged; 102401 are not.
            if (str.Length <= 102400)
            {
                APLog.Print("SQLTRACE", APLog.LogLevel.Information, str); //TraceLogへのコマンドの記録
            }
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// SQL ステートメントを使用して DELETE、INSERT あるいは UPDATE ステートメントを実行する場合
        /// </summary>
        /// <remarks>
        /// command の Connection., Transaction はこのメソッド内で用意した接続情報を設定します。
        /// </remarks>
        /// <returns>コマンドによって影響を受けた行数</returns>
        public int ExecCommand(string commandText)
        {
            if (commandText == null) throw new ArgumentNullException("commandText");

            // Connection and transaction set here are set again by ExecCommand(SqlCommand).
            SqlCommand command = new SqlCommand();
            // TraceLogへ、ExecCommandで実行したSQLコマンドを記録する。
            command.Connection = _conn;
            command.Transaction = _trans;
            command.CommandText = commandText;
            
            return ExecCommand(command); //SQLコマンドをTraceLogへ記録するので、ここで、アプリコードを使用してTraceログへ出力しない。
        }

        /// <summary>
        /// 指定したコマンドを使ってテーブルにデータを登録する
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="commandText"></param>
        /// <returns></returns>
        public DataSet ExecLoadTable(string tableName, string commandText)
        {
            if (tableName == null) throw new ArgumentNullException("tableName");
            if (commandText == null) throw new ArgumentNullException("commandText");

            // TraceLogへ、ExecLoadTableで実行したSQLコマンドを記録する。
            APLog.Print("SQLTRACE", APLog.LogLevel.Information, "TableName:" + tableName + "\r\nCommand:" + commandText);  //TraceLogへのDataSetの記録

            // SqlDataAdapter を生成し、パラメータを設定する
            SqlDataAdapter dataAdapter = new SqlDataAdapter(commandText, _conn);
            // The adapter's constructor attaches the connection but not the transaction, and
            // SqlClient rejects a command on a connection with a pending transaction unless that
            // transaction is assigned.
            dataAdapter.SelectCommand.Transaction = _trans;
            dataAdapter.SelectCommand.CommandType = CommandType.Text;

            // DataSet を生成し、スキーマ情報および、データを取得する
            DataSet dataSet = new DataSet();
            // InvariantCulture makes the DataSet's string comparison, sorting and filtering
            // independent of the thread culture.
            dataSet.Locale = System.Globalization.CultureInfo.InvariantCulture;
            // FillSchema creates the table named tableName, with key information from the source,
            // which Fill then loads. Without it, Tables[tableName] would be null.
            dataAdapter.FillSchema(dataSet, SchemaType.Source, tableName);
            // Fill leaves an already open connection open, so _conn stays usable for later
            // commands in the transaction.
            dataAdapter.Fill(dataSet.Tables[tableName]);

            dataAdapter.Dispose();
            dataAdapter = null;
            return dataSet;
        }

        /// <summary>
        /// 指定したコマンドを使ってテーブルにデータを登録する
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="command"></param>
        /// <returns></returns>
        public DataSet ExecLoadTable(string tableName, SqlCommand command)
        {
            if (tableName == null) throw new ArgumentNullException("tableName");
            if (command == null) throw new ArgumentNullException("command");

            command.Connection = _conn;
            command.Transaction = _trans;

            // TraceLogへ、ExecLoadTableで実行したSQLコマンドを記録する。
            APLog.Print("SQLTRACE", APLog.LogLevel.Information, "TableName:" + tableName + "\r\n" + GetApLogString(command)); //TraceLogへのDataSetの記録

            // SqlDataAdapter を生成し、パラメータを設定する
            SqlDataAdapter dataAdapter = new SqlDataAdapter(command);
            dataAdapter.SelectCommand.Transaction = _trans;
            // Forces text mode, replacing any CommandType the caller set on command, such as
            // StoredProcedure.
            dataAdapter.SelectCommand.CommandType = CommandType.Text;

            // DataSet を生成し、スキーマ情報および、データを取得する
            DataSet dataSet = new DataSet();
            dataSet.Locale = System.Globalization.CultureInfo.InvariantCulture;
            dataAdapter.FillSchema(dataSet, SchemaType.Source, tableName);
            dataAdapter.Fill(dataSet.Tables[tableName]);

            dataAdapter.Dispose();
            dataAdapter = null;
            return dataSet;
        }

        /// <summary>
        /// SqlCommandオブジェクトをログに出力するための文字列を作成する
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public static string GetApLogString(SqlCommand command)
        {
            if (command == null) throw new ArgumentNullException("command");

            // Example output: Command:SELECT * FROM T WHERE id=@id, then CommandTimeout:30 and
            // @id=5, each on its own line after \r\n.
            StringBuilder commandLogOut = new StringBuilder("Command:" + command.CommandText);

            commandLogOut.Append("\r\nCommandTimeout:" + command.CommandTimeout);
            if (command.Parameters != null)
            {
                for (int i = 0; i < command.Parameters.Count; i++)
                {
                    commandLogOut.Append("\r\n" + command.Parameters[i].ParameterName);
                    commandLogOut.Append("=");
                    // Append(object) writes the value's text. A null Value adds nothing and
                    // DBNull.Value adds an empty string, so both log as @name=.
                    commandLogOut.Append(command.Parameters[i].Value);
                }
            }
            return commandLogOut.ToString();
        }

        #region IDisposable メンバ

        /// <summary>
        /// リソースを解放する
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) releases the transaction and connection; SuppressFinalize then stops
            // the finalizer from running for this object.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~DBConnection()
        {
            // The finalizer path releases nothing, since the SqlTransaction and SqlConnection may
            // already have been finalized.
            Dispose(false);
        }

        /// <summary>
        /// リソースを解放する。
        /// </summary>
        /// <param name="disposing">リソースを解放するなら true。解放しないなら false。</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                // マネージ状態のオブジェクトを解放します。
                if (_trans != null)
                {
                    // The transaction is disposed before the connection it belongs to; disposing
                    // an uncommitted SqlTransaction rolls it back.
                    _trans.Dispose();
                    _trans = null;
                }
                if (_conn != null)
                {
                    _conn.Dispose();
                    // Nulling both fields makes a second Dispose call a no-op.
                    _conn = null;
                }
            }
        }
        #endregion
    }
}
