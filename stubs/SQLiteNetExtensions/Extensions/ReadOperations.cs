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
        /// Throws as sqlite-net's Get does when no row has that key. The direct children are always
        /// read; with recursive, their children too where the relationship cascades reads.
        /// </summary>
        public static T GetWithChildren<T>(this SQLiteConnection conn, object pk, bool recursive = false) where T : new()
        {
            var element = conn.Get<T>(pk);
            conn.GetChildren(element, recursive);
            return element;
        }

        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false) where T : new()
        {
            var table = conn.Table<T>();
            var elements = (filter == null ? table : table.Where(filter)).ToList();
            foreach (var element in elements)
            {
                conn.GetChildren(element, recursive);
            }
            return elements;
        }

        static void GetChildren(this SQLiteConnection conn, object element, bool recursive)
        {
            foreach (var relation in Relations(conn, element.GetType()))
            {
                var list = (IList)Activator.CreateInstance(relation.Property.PropertyType);
                foreach (var child in relation.ReadRows(conn, element))
                {
                    if (recursive && relation.Cascades(CascadeOperation.CascadeRead))
                    {
                        conn.GetChildren(child, true);
                    }
                    list.Add(child);
                }
                relation.Property.SetValue(element, list);
            }
        }

        internal static IEnumerable<Relation> Relations(SQLiteConnection conn, Type type)
        {
            foreach (var property in type.GetProperties())
            {
                var attribute = property.GetCustomAttribute<OneToManyAttribute>();
                if (attribute != null)
                {
                    yield return new Relation(conn, type, property, attribute);
                }
            }
        }

        /// <summary>
        /// A [OneToMany] List&lt;T&gt; property and the column of T whose [ForeignKey] names the parent type.
        /// </summary>
        internal class Relation
        {
            public Relation(SQLiteConnection conn, Type parentType, PropertyInfo property, OneToManyAttribute attribute)
            {
                Property = property;
                Attribute = attribute;
                ParentMap = conn.GetMapping(parentType);
                ChildMap = conn.GetMapping(property.PropertyType.GetGenericArguments()[0]);
                ForeignKey = ChildMap.Columns.First(c =>
                    c.PropertyInfo.GetCustomAttribute<ForeignKeyAttribute>()?.ForeignType.IsAssignableFrom(parentType) == true);
            }

            public PropertyInfo Property { get; }
            public OneToManyAttribute Attribute { get; }
            public TableMapping ParentMap { get; }
            public TableMapping ChildMap { get; }
            public TableMapping.Column ForeignKey { get; }

            public bool Cascades(CascadeOperation operation)
            {
                return (Attribute.CascadeOperations & operation) == operation;
            }

            public List<object> ReadRows(SQLiteConnection conn, object parent)
            {
                var sql = $"select * from \"{ChildMap.TableName}\" where \"{ForeignKey.Name}\" = ?";
                return conn.Query(ChildMap, sql, ParentMap.PK.GetValue(parent));
            }
        }
    }
}
