// A small stand-in EF6 provider for MariaDB over MySqlConnector, because no EF6 provider for MariaDB is served on NuGet.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using MySqlConnector;

namespace MySqlEF6
{
    /// <summary>
    /// The provider EF finds through &lt;provider invariantName="MySqlConnector" type="MySqlEF6.MySqlProviderServices, MySqlEF6"/&gt;:
    /// turns command trees into MySqlCommands.
    /// </summary>
    public class MySqlProviderServices : DbProviderServices
    {
        public static readonly MySqlProviderServices Instance = new MySqlProviderServices();

        static readonly Dictionary<PrimitiveTypeKind, DbType> DbTypes = new Dictionary<PrimitiveTypeKind, DbType>
        {
            { PrimitiveTypeKind.String, DbType.String }, { PrimitiveTypeKind.Int32, DbType.Int32 },
            { PrimitiveTypeKind.Int64, DbType.Int64 }, { PrimitiveTypeKind.Double, DbType.Double },
            { PrimitiveTypeKind.DateTime, DbType.DateTime },
        };

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "MariaDB";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new MySqlProviderManifest();
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var generator = new SqlGenerator();
            var command = new MySqlCommand(generator.Generate(commandTree));
            foreach (var p in commandTree.Parameters)
                command.Parameters.Add(Parameter(p.Key, p.Value, DBNull.Value));
            foreach (var c in generator.Constants)
                command.Parameters.Add(Parameter(c.Name, c.Type, c.Value));
            return CreateCommandDefinition(command);
        }

        /// <summary>A parameter under the tree's bare name (EF sets values by that exact name).</summary>
        static MySqlParameter Parameter(string name, TypeUsage type, object value)
        {
            var p = new MySqlParameter { ParameterName = name, Value = value ?? DBNull.Value };
            if (type.EdmType is PrimitiveType pt && DbTypes.TryGetValue(pt.PrimitiveTypeKind, out var dbType))
                p.DbType = dbType;
            if (type.Facets.TryGetValue("MaxLength", false, out var max) && !max.IsUnbounded && max.Value is int size)
                p.Size = size;
            return p;
        }
    }
}
