using System;
using System.Data;

namespace Organizer
{
    // SKELETON: to be completed by the database work.
    public static class pbmSqliteHelper
    {
        public static DataTable readerQuery(string sql) { throw new NotImplementedException(); }
        public static object scalarQuery(string sql) { throw new NotImplementedException(); }
        public static int insertDeleteUpdateQuery(string sql) { throw new NotImplementedException(); }
    }
}
