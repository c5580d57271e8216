// Stand-in for SQLiteNetExtensions' WriteOperations: writes a row through plain sqlite-net, then
// the rows of each [OneToMany] list with their foreign key set to the row's primary key; rows that
// left the list lose their foreign key.
using System;
using System.Collections;
using System.Collections.Generic;
using SQLite;

namespace SQLiteNetExtensions.Extensions
{
    public static class WriteOperations
    {
        public static void InsertWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            conn.Insert(element);
            conn.WriteChildren(element, recursive);
        }

        public static void InsertOrReplaceWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            conn.InsertOrReplace(element);
            conn.WriteChildren(element, recursive);
        }

        public static void UpdateWithChildren(this SQLiteConnection conn, object element)
        {
            conn.Update(element);
            conn.WriteChildren(element, false);
        }

        /// <summary>
        /// New children (auto-increment key still 0) are inserted and the others inserted or
        /// replaced, and with recursive their own children are written too.
        /// </summary>
        static void WriteChildren(this SQLiteConnection conn, object element, bool recursive)
        {
            foreach (var relation in ReadOperations.Relations(conn, element.GetType()))
            {
                var pk = relation.ParentMap.PK.GetValue(element);
                var childPk = relation.ChildMap.PK;
                var kept = new List<object>();
                foreach (var child in (IEnumerable)relation.Property.GetValue(element) ?? new object[0])
                {
                    relation.ForeignKey.SetValue(child, pk);
                    if (childPk.IsAutoInc && Convert.ToInt64(childPk.GetValue(child)) == 0)
                    {
                        conn.Insert(child);
                    }
                    else
                    {
                        conn.InsertOrReplace(child);
                    }
                    if (recursive)
                    {
                        conn.WriteChildren(child, true);
                    }
                    kept.Add(childPk.GetValue(child));
                }

                var type = relation.ForeignKey.PropertyInfo.PropertyType;
                foreach (var row in relation.ReadRows(conn, element))
                {
                    if (!kept.Contains(childPk.GetValue(row)))
                    {
                        relation.ForeignKey.SetValue(row, type.IsValueType ? Activator.CreateInstance(type) : null);
                        conn.Update(row);
                    }
                }
            }
        }
    }
}
