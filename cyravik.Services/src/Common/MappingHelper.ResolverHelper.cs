/*
 * Holds AutoMapper type converters and value resolvers that move data between contract DTOs and
 * data-layer entities. Converters toward entities turn plain id fields into new entity objects
 * that carry only their id, and this code builds no query and reads nothing from the database.
 * Resolvers handle members stored as JSON text: reading from the entity deserializes with
 * ServiceStack, writing from the DTO serializes, and a null or empty value on either side becomes
 * null. None of the classes keep state, and each call builds its result from the source alone.
 */
using AutoMapper;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Data.Dal;
using System;
using System.Linq.Expressions;
using ServiceStack;

namespace cyravik.Services.Common
{
    public partial class MappingHelper
    {
    }

    /// <summary>
    /// Groups the nested converter and resolver classes; it has no members of its own and is
    /// visible only inside the assembly.
    /// </summary>
    internal class ResolverHelper
    {
        internal class GroupsandrulesConverter : ITypeConverter<dtoGroupsandrules, Groupsandrules>
        {
            /// <summary>
            /// Copies Group, Objecttype and Right directly and wraps the Rule id in a new Constr
            /// whose only set field is Constrid; the destination argument is ignored and a fresh
            /// entity is returned on every call.
            /// </summary>
            public Groupsandrules Convert(dtoGroupsandrules dto, Groupsandrules destination, ResolutionContext context)
            {
                var result = new Groupsandrules() { Group=dto.Group, Rule= new Constr() { Constrid=dto.Rule }, Objecttype=dto.Objecttype, Right=dto.Right};
                return result;
            }
        }
        internal class ObjecttypedefinitionConverter: ITypeConverter<int, Objecttypedefinition>
        {
            /// <summary>
            /// Maps a bare int to an Objecttypedefinition stub, so 42 yields an object with
            /// Objecttypedefinitionid 42 and nothing else filled in.
            /// </summary>
            public Objecttypedefinition Convert(int otdid, Objecttypedefinition destination, ResolutionContext context)
            {
                var result = new Objecttypedefinition() { Objecttypedefinitionid = otdid };
                return result;
            }
        }

        /// <summary>
        /// This converter and the five that follow share one pattern: Object becomes an Objects
        /// stub keyed by Objectid, Objecttypedefinition is cast to int and wrapped in a stub, and
        /// Value is copied unchanged.
        /// </summary>
        internal class ExtendedboolattributesConverter : ITypeConverter<dtoExtendedboolattributes, Extendedboolattributes>
        {
            public Extendedboolattributes Convert(dtoExtendedboolattributes source, Extendedboolattributes destination, ResolutionContext context)
            {
                var result = new Extendedboolattributes();
                result.Object = new Objects() { Objectid = source.Object };
                result.Objecttypedefinition = new Objecttypedefinition() { Objecttypedefinitionid = (int)source.Objecttypedefinition };
                result.Value = source.Value;
                return result;
            }
        }
        /// <summary>
        /// Same pattern as the bool converter, applied to currency values.
        /// </summary>
        internal class ExtendedcurrencyattributesConverter : ITypeConverter<dtoExtendedcurrencyattributes, Extendedcurrencyattributes>
        {
            public Extendedcurrencyattributes Convert(dtoExtendedcurrencyattributes source, Extendedcurrencyattributes destination, ResolutionContext context)
            {
                var result = new Extendedcurrencyattributes();
                result.Object = new Objects() { Objectid = source.Object };
                result.Objecttypedefinition = new Objecttypedefinition() { Objecttypedefinitionid = (int)source.Objecttypedefinition };
                result.Value = source.Value;
                return result;
            }
        }
        /// <summary>
        /// Same pattern, applied to date-time values; Value is assigned as is, with no conversion.
        /// </summary>
        internal class ExtendeddatetimeattributesConverter : ITypeConverter<dtoExtendeddatetimeattributes, Extendeddatetimeattributes>
        {
            public Extendeddatetimeattributes Convert(dtoExtendeddatetimeattributes source, Extendeddatetimeattributes destination, ResolutionContext context)
            {
                var result = new Extendeddatetimeattributes();
                result.Object = new Objects() { Objectid = source.Object };
                result.Objecttypedefinition = new Objecttypedefinition() { Objecttypedefinitionid = (int)source.Objecttypedefinition };
                result.Value = source.Value;
                return result;
            }
        }
        /// <summary>
        /// Same pattern, applied to numeric values.
        /// </summary>
        internal class ExtendednumericattributesConverter : ITypeConverter<dtoExtendednumericattributes, Extendednumericattributes>
        {
            public Extendednumericattributes Convert(dtoExtendednumericattributes source, Extendednumericattributes destination, ResolutionContext context)
            {
                var result = new Extendednumericattributes();
                result.Object = new Objects() { Objectid = source.Object };
                result.Objecttypedefinition = new Objecttypedefinition() { Objecttypedefinitionid = (int)source.Objecttypedefinition };
                result.Value = source.Value;
                return result;
            }
        }
        /// <summary>
        /// Same pattern, applied to string values.
        /// </summary>
        internal class ExtendedstringattributesConverter : ITypeConverter<dtoExtendedstringattributes, Extendedstringattributes>
        {
            public Extendedstringattributes Convert(dtoExtendedstringattributes source, Extendedstringattributes destination, ResolutionContext context)
            {
                var result = new Extendedstringattributes();
                result.Object = new Objects() { Objectid = source.Object };
                result.Objecttypedefinition = new Objecttypedefinition() { Objecttypedefinitionid = (int)source.Objecttypedefinition };
                result.Value = source.Value;
                return result;
            }
        }
        /// <summary>
        /// Same pattern, applied to text values.
        /// </summary>
        internal class ExtendedtextattributesConverter : ITypeConverter<dtoExtendedtextattributes, Extendedtextattributes>
        {
            public Extendedtextattributes Convert(dtoExtendedtextattributes source, Extendedtextattributes destination, ResolutionContext context)
            {
                var result = new Extendedtextattributes();
                result.Object = new Objects() { Objectid = source.Object };
                result.Objecttypedefinition = new Objecttypedefinition() { Objecttypedefinitionid = (int)source.Objecttypedefinition };
                result.Value = source.Value;
                return result;
            }
        }
            /// <summary>The extended rule of a constraint is stored as JSON in Complexconstrtext.</summary>
        internal class ResolveConstrExtendedrule : IValueResolver<Constr, dtoConstr, dvExtendedRuleElement>
        {
            /// <summary>
            /// A null or empty Complexconstrtext yields null; any other text is parsed with
            /// ServiceStack's FromJson into a dvExtendedRuleElement.
            /// </summary>
            public dvExtendedRuleElement Resolve(Constr source, dtoConstr destination, dvExtendedRuleElement destMember, ResolutionContext context)
            {
                return string.IsNullOrEmpty(source.Complexconstrtext) ? null : source.Complexconstrtext.FromJson<dvExtendedRuleElement>();
            }
        }

        internal class ResolveConstrtextValue : IValueResolver<dtoConstr, Constr, string>
        {
            /// <summary>
            /// Works in the opposite direction to ResolveConstrExtendedrule: a null Extendedconstr
            /// gives null, and otherwise it is serialized with ToJson.
            /// </summary>
            public string Resolve(dtoConstr source, Constr destination, string destMember, ResolutionContext context)
            {
                return source.Extendedconstr == null ? null : source.Extendedconstr.ToJson();
            }
        }

        /// <summary>Field type and object type ids become id-only stub entities.</summary>
        internal class ResolveObjecttypedefinitionFieldtype : IValueResolver<dtoObjecttypedefinition, Objecttypedefinition, Fieldtypes>
        {
            public Fieldtypes Resolve(dtoObjecttypedefinition source, Objecttypedefinition destination, Fieldtypes destMember, ResolutionContext context)
            {
                // Only Fieldtypeid is set on the new Fieldtypes; the existing destination member
                // is ignored.
                return new Fieldtypes() { Fieldtypeid = source.Fieldtype };
            }
        }

        internal class ResolveObjecttypedefinitionObjecttypes : IValueResolver<dtoObjecttypedefinition, Objecttypedefinition, Objecttypes>
        {
            public Objecttypes Resolve(dtoObjecttypedefinition source, Objecttypedefinition destination, Objecttypes destMember, ResolutionContext context)
            {
                // Same stub approach for the object type: only Objecttypeid is filled from the
                // DTO.
                return new Objecttypes() { Objecttypeid = source.Objecttype };
            }
        }

        /// <summary>Mail and signature settings travel as JSON strings on the registered system.</summary>
        internal class ResolveMailConfiguration : IValueResolver<dtoRegisteredsystems, cyravik.Services.Documentation.Server.ServerDocumentationRegisteredsystem, dvMailConfiguration>
        {
            public dvMailConfiguration Resolve(dtoRegisteredsystems source, cyravik.Services.Documentation.Server.ServerDocumentationRegisteredsystem destination, dvMailConfiguration destMember, ResolutionContext context)
            {
                // A null or empty Mailconfiguration gives null; otherwise its JSON is deserialized
                // into a dvMailConfiguration.
                return string.IsNullOrEmpty(source.Mailconfiguration) ? null : source.Mailconfiguration.FromJson<dvMailConfiguration>();
            }
        }

        internal class ResolveDigitalSignatureConfiguration : IValueResolver<dtoRegisteredsystems, cyravik.Services.Documentation.Server.ServerDocumentationRegisteredsystem, dvDigitalSignatureConfiguration>
        {
            public dvDigitalSignatureConfiguration Resolve(dtoRegisteredsystems source, cyravik.Services.Documentation.Server.ServerDocumentationRegisteredsystem destination, dvDigitalSignatureConfiguration destMember, ResolutionContext context)
            {
                // Same rule for Signatureconfig: null or empty gives null, and otherwise its JSON
                // becomes a dvDigitalSignatureConfiguration.
                return string.IsNullOrEmpty(source.Signatureconfig) ? null : source.Signatureconfig.FromJson<dvDigitalSignatureConfiguration>();
            }
        }
    }
}
