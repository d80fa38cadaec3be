/*
 * Builds batched multi-row SQL INSERT text from a statement prefix and a sequence, starting a new
 * statement every 900 rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Brisalia.Commons.Sql
{
    public static class SqlGenerator
    {
        /// <summary>
        /// convertToValues writes one row's values into the builder between the parentheses. With
        /// 2000 items the result holds three statements of 900, 900 and 200 rows, joined by a
        /// semicolon and a newline. With exactly 900 items there is one statement, because the
        /// split check runs only before the next row.
        /// </summary>
        public static string CreateInsert<T>(string insertSql, IEnumerable <T> data, Action <T, StringBuilder> convertToValues)
        {
            if (data == null)
            {
                return "";
            }

            var sb = new StringBuilder();
            int count = 0;
            const int MAX_PER_INSERT = 900;

            sb.Append(insertSql);
            sb.Append(" ");

            foreach (var point in data)
            {
                if (count >= MAX_PER_INSERT)
                {
                    sb.Append(";\n");
                    sb.Append(insertSql);
                    sb.Append(" ");
                    count = 0;
                }

                if (count > 0)
                {
                    sb.Append(",");
                }

                sb.Append("(");
                convertToValues(point, sb);
                sb.Append(")");
                count++;
            }

            sb.Append(";");

            // Empty input leaves count at 0, so the bare prefix is never returned.
            return count > 0 ? sb.ToString() : "";
        }

        public static string CreateSingleValueInsert(string insertSql, IEnumerable data)
        {
            if (data == null)
            {
                return "";
            }

            var sb = new StringBuilder();
            int count = 0;
            const int MAX_PER_INSERT = 900;

            sb.Append(insertSql);
            sb.Append(" ");

            foreach (var point in data)
            {
                if (count >= MAX_PER_INSERT)
                {
                    sb.Append(";\n");
                    sb.Append(insertSql);
                    sb.Append(" ");
                    count = 0;
                }

                if (count > 0)
                {
                    sb.Append(",");
                }

                sb.Append("('");
                // Each value is quoted with embedded quotes doubled, so it's becomes 'it''s'. A
                // null element yields an empty quoted string.
                sb.Append(point?.ToString()?.Replace("'", "''"));
                sb.Append("')");
                count++;
            }

            return count > 0 ? sb.ToString() : "";
        }
    }
}
