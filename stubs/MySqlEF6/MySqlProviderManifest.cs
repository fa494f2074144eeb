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
                    return TypeUsage.CreateStringTypeUsage(edm, true, false, (int)Facet(storeType, "MaxLength"));
                case PrimitiveTypeKind.DateTime:
                    return TypeUsage.CreateDateTimeTypeUsage(edm, (byte?)Facet(storeType, "Precision"));
                default:
                    return TypeUsage.CreateDefaultTypeUsage(edm);
            }
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            throw new NotSupportedException("MySqlEF6 maps no EDM type to a store type: it serves database-first models only.");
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
