// Stand-in for Mono.Data.Sqlite (the SQLite ADO.NET provider that ships with Unity): only the
// connection, command and reader members that DbAccess and SqliteDataManager call, handing the
// work on to NuGet's Microsoft.Data.Sqlite. A reader takes its whole result at once and releases
// the native statement, so it stays readable while further queries run on the same connection.
// The typed getters keep Mono's rule that GetInt32/GetInt64 need an INTEGER value and GetFloat a
// number: a TEXT or NULL value throws InvalidCastException.
using System;
using System.Collections.Generic;

namespace Mono.Data.Sqlite {

	public class SqliteConnection : IDisposable {
		internal readonly Microsoft.Data.Sqlite.SqliteConnection inner;

		public SqliteConnection( string connectionString ) {
			inner = new Microsoft.Data.Sqlite.SqliteConnection( connectionString );
		}

		public void Open() { inner.Open(); }
		public void Dispose() { inner.Dispose(); }

		public SqliteCommand CreateCommand() {
			return new SqliteCommand( this );
		}
	}

	public class SqliteCommand : IDisposable {
		readonly Microsoft.Data.Sqlite.SqliteCommand inner;

		internal SqliteCommand( SqliteConnection connection ) {
			inner = connection.inner.CreateCommand();
			Parameters = new SqliteParameterCollection( inner.Parameters );
		}

		public SqliteParameterCollection Parameters { get; }

		public string CommandText {
			get { return inner.CommandText; }
			set { inner.CommandText = value; }
		}

		public SqliteDataReader ExecuteReader() {
			using( Microsoft.Data.Sqlite.SqliteDataReader reader = inner.ExecuteReader() )
				return new SqliteDataReader( reader );
		}

		public void Dispose() { inner.Dispose(); }
	}

	public class SqliteParameterCollection {
		readonly Microsoft.Data.Sqlite.SqliteParameterCollection inner;

		internal SqliteParameterCollection( Microsoft.Data.Sqlite.SqliteParameterCollection inner ) {
			this.inner = inner;
		}

		public void AddWithValue( string parameterName, object value ) {
			inner.AddWithValue( parameterName, value );
		}
	}

	public class SqliteDataReader {
		readonly List<object[]> rows = new List<object[]>();
		int current = -1;

		internal SqliteDataReader( Microsoft.Data.Sqlite.SqliteDataReader reader ) {
			while( reader.Read() ) {
				object[] row = new object[reader.FieldCount];
				reader.GetValues( row );
				rows.Add( row );
			}
		}

		public bool Read() {
			if( current < rows.Count )
				++current;
			return current < rows.Count;
		}

		public object GetValue( int i ) {
			return rows[current][i];
		}

		public int GetInt32( int i ) {
			return (int)Integer( i );
		}

		public long GetInt64( int i ) {
			return Integer( i );
		}

		public float GetFloat( int i ) {
			object value = GetValue( i );
			if( value is double )
				return (float)(double)value;
			return Integer( i );
		}

		long Integer( int i ) {
			object value = GetValue( i );
			if( value is long )
				return (long)value;
			throw new InvalidCastException( "Column " + i + " holds " + ( value is DBNull ? "NULL" : value.GetType().Name ) + ", not a number" );
		}
	}
}
