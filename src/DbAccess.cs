using UnityEngine;

using System.IO;

using Mono.Data.Sqlite;

/// <summary>
/// The one connection to the local game database, the file GameData.db in
/// Application.persistentDataPath. It opens on the first query; an empty file is created when
/// there is none, and the init script then builds the tables. A reader holds its whole result,
/// so it stays readable while queries nested in its loop run and close.
/// </summary>
public class DbAccess {
	const string		fileName = "GameData.db";

	static DbAccess		_instance;
	SqliteConnection	dbConnection;

	public static DbAccess instance {
		get {
			if( _instance == null )
				_instance = new DbAccess();
			return _instance;
		}
	}

	/// <summary>
	/// Runs one statement and returns its rows. The values, if any, are bound to @0, @1, … in order.
	/// Throws on an SQL error.
	/// </summary>
	public SqliteDataReader ExecuteQuery( string sqlQuery, params object[] values ) {
		if( dbConnection == null ) {
			dbConnection = new SqliteConnection( "Data Source=" + Path.Combine( Application.persistentDataPath, fileName ) + ";Pooling=False" );
			dbConnection.Open();
		}
		using( SqliteCommand dbCommand = dbConnection.CreateCommand() ) {
			dbCommand.CommandText = sqlQuery;
			for( int i = 0; i < values.Length; ++i )
				dbCommand.Parameters.AddWithValue( "@" + i, values[i] );
			return dbCommand.ExecuteReader();
		}
	}

	/// <summary>
	/// false keeps the connection open (an update script's transaction spans frames); a query leaves
	/// nothing else to release. true closes the connection and drops the instance, so the next use
	/// opens afresh on the current data folder.
	/// </summary>
	public void CloseSqlConnection( bool closeConnection ) {
		if( !closeConnection )
			return;
		if( dbConnection != null )
			dbConnection.Dispose();
		dbConnection = null;
		_instance = null;
	}
}
