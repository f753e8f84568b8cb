/*
 * Stand-in for Dapper.SimpleCRUD, written from the program's callers in src/ (no published source used).
 * Extension methods on IDbConnection that build plain SQLite statements and run them through Dapper:
 * GetList (all rows, equality conditions from an object, or a where-string), Get, Insert, Update,
 * Delete and RecordCount. Table = class name; key = the property marked [Key], else the one named Id.
 * Columns = public read/write properties of simple types (value types, string, byte[]) that carry no
 * [NotMapped] attribute (Dapper.NotMappedAttribute below, or any attribute of that name).
 * Insert takes the open transaction as the library's does; the other methods run on the connection
 * as it is (System.Data.SQLite keeps an open transaction per connection).
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Dapper
{
    /// <summary>Marks an entity property that is not a table column.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NotMappedAttribute : Attribute { }

    /// <summary>Marks the key property of an entity whose key is not named Id.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class KeyAttribute : Attribute { }

    public static class SimpleCRUD
    {
        public static IEnumerable<T> GetList<T>(this IDbConnection connection)
        {
            return connection.Query<T>("select * from " + Table(typeof(T)));
        }

        /// <summary>Rows whose columns equal the object's properties (null = is null), AND-ed.</summary>
        public static IEnumerable<T> GetList<T>(this IDbConnection connection, object whereConditions)
        {
            var conds = whereConditions.GetType().GetProperties()
                .Select(p => p.GetValue(whereConditions, null) == null ? "[" + p.Name + "] is null" : "[" + p.Name + "] = @" + p.Name);
            var where = conds.Any() ? " where " + string.Join(" and ", conds) : "";
            return connection.Query<T>("select * from " + Table(typeof(T)) + where, whereConditions);
        }

        /// <summary>Rows chosen by a where-string ("where ..." and possibly "order by ... limit n").</summary>
        public static IEnumerable<T> GetList<T>(this IDbConnection connection, string conditions, object parameters = null)
        {
            return connection.Query<T>("select * from " + Table(typeof(T)) + Where(conditions), parameters);
        }

        public static T Get<T>(this IDbConnection connection, object id)
        {
            return connection.Query<T>("select * from " + Table(typeof(T)) + " where [" + Key(typeof(T)).Name + "] = @id", new { id }).FirstOrDefault();
        }

        /// <summary>Inserts the entity, leaving out a key that is 0/null so SQLite assigns it; returns the new rowid and sets it on the entity.</summary>
        public static int? Insert<TEntity>(this IDbConnection connection, TEntity entityToInsert, IDbTransaction transaction = null)
        {
            var type = entityToInsert.GetType();
            var key = Key(type, false);
            var keyValue = key?.GetValue(entityToInsert, null);
            var skipKey = key != null && (keyValue == null || (keyValue.GetType().IsValueType && keyValue.Equals(Activator.CreateInstance(keyValue.GetType()))));
            var cols = Columns(type).Where(p => !(skipKey && p == key)).ToList();
            connection.Execute("insert into " + Table(type) + " (" + string.Join(", ", cols.Select(p => "[" + p.Name + "]")) + ") values ("
                + string.Join(", ", cols.Select(p => "@" + p.Name)) + ")", Params(entityToInsert, cols), transaction);
            var id = connection.ExecuteScalar<long>("select last_insert_rowid()", null, transaction);
            if (skipKey)
            {
                var keyType = Nullable.GetUnderlyingType(key.PropertyType) ?? key.PropertyType;
                if (keyType == typeof(long) || keyType == typeof(int))
                    key.SetValue(entityToInsert, Convert.ChangeType(id, keyType), null);
            }
            return (int)id;
        }

        /// <summary>Writes every column but the key, by key.</summary>
        public static int Update<TEntity>(this IDbConnection connection, TEntity entityToUpdate)
        {
            var type = entityToUpdate.GetType();
            var key = Key(type);
            var cols = Columns(type).Where(p => p != key).ToList();
            return connection.Execute("update " + Table(type) + " set " + string.Join(", ", cols.Select(p => "[" + p.Name + "] = @" + p.Name))
                + " where [" + key.Name + "] = @" + key.Name, Params(entityToUpdate, cols.Concat(new[] { key })));
        }

        public static int Delete<T>(this IDbConnection connection, T entityToDelete)
        {
            var key = Key(entityToDelete.GetType());
            return connection.Execute("delete from " + Table(entityToDelete.GetType()) + " where [" + key.Name + "] = @id", new { id = key.GetValue(entityToDelete, null) });
        }

        public static int Delete<T>(this IDbConnection connection, object id)
        {
            return connection.Execute("delete from " + Table(typeof(T)) + " where [" + Key(typeof(T)).Name + "] = @id", new { id });
        }

        public static int RecordCount<T>(this IDbConnection connection, string conditions = "", object parameters = null)
        {
            return connection.ExecuteScalar<int>("select count(*) from " + Table(typeof(T)) + Where(conditions), parameters);
        }

        private static string Table(Type type)
        {
            return "[" + type.Name + "]";
        }

        private static string Where(string conditions)
        {
            if (string.IsNullOrWhiteSpace(conditions)) return "";
            return conditions.TrimStart().StartsWith("where", StringComparison.OrdinalIgnoreCase) ? " " + conditions : " where " + conditions;
        }

        private static bool Has(PropertyInfo p, string attributeName)
        {
            return p.GetCustomAttributes(true).Any(a => a.GetType().Name == attributeName);
        }

        private static IEnumerable<PropertyInfo> Columns(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && !Has(p, "NotMappedAttribute")
                    && (p.PropertyType.IsValueType || p.PropertyType == typeof(string) || p.PropertyType == typeof(byte[])));
        }

        private static PropertyInfo Key(Type type, bool required = true)
        {
            var cols = Columns(type).ToList();
            var key = cols.FirstOrDefault(p => Has(p, "KeyAttribute")) ?? cols.FirstOrDefault(p => string.Equals(p.Name, "Id", StringComparison.OrdinalIgnoreCase));
            if (key == null && required)
                throw new ArgumentException("Entity " + type.Name + " has no key (a property named Id or marked [Key]).");
            return key;
        }

        private static DynamicParameters Params(object entity, IEnumerable<PropertyInfo> cols)
        {
            var prm = new DynamicParameters();
            foreach (var p in cols)
                prm.Add(p.Name, p.GetValue(entity, null));
            return prm;
        }
    }
}
