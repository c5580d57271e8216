// Stand-in for SQLiteNetExtensions' ReadOperations: reads a row, then fills each [OneToMany] list
// with the child rows whose foreign key holds the row's primary key, through plain sqlite-net.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    public static class ReadOperations
    {
        /// <summary>
        /// Throws as sqlite-net's Get does when no row has that key. The direct children are read
        /// (the app reads no deeper, so recursive is not followed).
        /// </summary>
        public static T GetWithChildren<T>(this SQLiteConnection conn, object pk, bool recursive = false) where T : new()
        {
            var element = conn.Get<T>(pk);
            conn.GetChildren(element);
            return element;
        }

        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false) where T : new()
        {
            var table = conn.Table<T>();
            var elements = (filter == null ? table : table.Where(filter)).ToList();
            foreach (var element in elements)
            {
                conn.GetChildren(element);
            }
            return elements;
        }

        static void GetChildren(this SQLiteConnection conn, object element)
        {
            foreach (var relation in Relations(conn, element.GetType()))
            {
                var list = (IList)Activator.CreateInstance(relation.Property.PropertyType);
                foreach (var child in relation.ReadRows(conn, element))
                {
                    list.Add(child);
                }
                relation.Property.SetValue(element, list);
            }
        }

        internal static IEnumerable<Relation> Relations(SQLiteConnection conn, Type type)
        {
            foreach (var property in type.GetProperties())
            {
                if (property.GetCustomAttribute<OneToManyAttribute>() != null)
                {
                    yield return new Relation(conn, type, property);
                }
            }
        }

        /// <summary>
        /// A [OneToMany] List&lt;T&gt; property and the column of T whose [ForeignKey] names the parent type.
        /// </summary>
        internal class Relation
        {
            public Relation(SQLiteConnection conn, Type parentType, PropertyInfo property)
            {
                Property = property;
                ParentMap = conn.GetMapping(parentType);
                ChildMap = conn.GetMapping(property.PropertyType.GetGenericArguments()[0]);
                ForeignKey = ChildMap.Columns.First(c =>
                    c.PropertyInfo.GetCustomAttribute<ForeignKeyAttribute>()?.ForeignType.IsAssignableFrom(parentType) == true);
            }

            public PropertyInfo Property { get; }
            public TableMapping ParentMap { get; }
            public TableMapping ChildMap { get; }
            public TableMapping.Column ForeignKey { get; }

            public List<object> ReadRows(SQLiteConnection conn, object parent)
            {
                var sql = $"select * from \"{ChildMap.TableName}\" where \"{ForeignKey.Name}\" = ?";
                return conn.Query(ChildMap, sql, ParentMap.PK.GetValue(parent));
            }
        }
    }
}
