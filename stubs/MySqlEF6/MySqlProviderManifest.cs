// A small stand-in EF6 provider for MariaDB over MySqlConnector, because no EF6 provider for MariaDB is served on NuGet.
using System;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.Xml;

namespace MySqlEF6
{
    /// <summary>
    /// The store types of ProviderManifest.xml and their EDM counterparts, for any manifest token.
    /// </summary>
    public class MySqlProviderManifest : DbXmlEnabledProviderManifest
    {
        public MySqlProviderManifest()
            : base(XmlReader.Create(typeof(MySqlProviderManifest).Assembly.GetManifestResourceStream("MySqlEF6.ProviderManifest.xml")))
        {
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            var edm = PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind);
            switch (edm.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.String:
                    var fixedLength = storeType.EdmType.Name == "char";
                    var max = Facet(storeType, "MaxLength");
                    return max is int n
                        ? TypeUsage.CreateStringTypeUsage(edm, true, fixedLength, n)
                        : TypeUsage.CreateStringTypeUsage(edm, true, fixedLength);
                case PrimitiveTypeKind.Decimal:
                    return TypeUsage.CreateDecimalTypeUsage(edm, (byte)(Facet(storeType, "Precision") ?? (byte)18), (byte)(Facet(storeType, "Scale") ?? (byte)2));
                case PrimitiveTypeKind.DateTime:
                    return TypeUsage.CreateDateTimeTypeUsage(edm, (byte?)Facet(storeType, "Precision"));
                default:
                    return TypeUsage.CreateDefaultTypeUsage(edm);
            }
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var store = StoreTypeNameToStorePrimitiveType;
            switch (((PrimitiveType)edmType.EdmType).PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.String:
                    return Facet(edmType, "MaxLength") is int n && n <= 16383
                        ? TypeUsage.CreateStringTypeUsage(store["varchar"], true, false, n)
                        : TypeUsage.CreateDefaultTypeUsage(store["longtext"]);
                case PrimitiveTypeKind.Decimal:
                    return TypeUsage.CreateDecimalTypeUsage(store["decimal"], (byte)(Facet(edmType, "Precision") ?? (byte)18), (byte)(Facet(edmType, "Scale") ?? (byte)2));
                case PrimitiveTypeKind.DateTime: return TypeUsage.CreateDefaultTypeUsage(store["datetime"]);
                case PrimitiveTypeKind.Boolean: return TypeUsage.CreateDefaultTypeUsage(store["bool"]);
                case PrimitiveTypeKind.Byte: return TypeUsage.CreateDefaultTypeUsage(store["tinyint"]);
                case PrimitiveTypeKind.Int16: return TypeUsage.CreateDefaultTypeUsage(store["smallint"]);
                case PrimitiveTypeKind.Int32: return TypeUsage.CreateDefaultTypeUsage(store["int"]);
                case PrimitiveTypeKind.Int64: return TypeUsage.CreateDefaultTypeUsage(store["bigint"]);
                case PrimitiveTypeKind.Single: return TypeUsage.CreateDefaultTypeUsage(store["float"]);
                case PrimitiveTypeKind.Double: return TypeUsage.CreateDefaultTypeUsage(store["double"]);
                default: throw new NotSupportedException("No MariaDB store type for " + edmType.EdmType.Name);
            }
        }

        /// <summary>A facet's value, or null when it is absent, unbounded or unset.</summary>
        static object Facet(TypeUsage type, string name)
        {
            return type.Facets.TryGetValue(name, false, out var f) && !f.IsUnbounded ? f.Value : null;
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            throw new NotSupportedException("MySqlEF6 has no " + informationType + ": it serves database-first models only.");
        }

        /// <summary>LINQ's Contains/StartsWith/EndsWith on a variable become LIKE @p ESCAPE '~'.</summary>
        public override bool SupportsEscapingLikeArgument(out char escapeCharacter)
        {
            escapeCharacter = '~';
            return true;
        }

        public override string EscapeLikeArgument(string argument)
        {
            return argument.Replace("~", "~~").Replace("%", "~%").Replace("_", "~_");
        }

        public override bool SupportsInExpression()
        {
            return true;
        }
    }
}
