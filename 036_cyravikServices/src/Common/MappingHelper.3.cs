using AutoMapper;
using cyravik.Contract.Dto;
using cyravik.Data.Dal;
using System;
using System.Linq.Expressions;

namespace cyravik.Services.Common
{
    public partial class MappingHelper
    {
    }

    internal class ResolverHelper
    {
        /// <summary>
        /// Builds a fresh entity on every call and ignores any destination that is passed in, so an
        /// existing tracked instance is never updated in place.
        /// </summary>
        internal class GroupsandrulesConverter : ITypeConverter<dtoGroupsandrules, Groupsandrules>
        {
            public Groupsandrules Convert(dtoGroupsandrules dto, Groupsandrules destination, ResolutionContext context)
            {
                // The rule is attached as a Constr stub that carries only its id, so the mapping
                // sets a reference without loading the constraint row.
                var result = new Groupsandrules() { Group=dto.Group, Rule= new Constr() { Constrid=dto.Rule }, Objecttype=dto.Objecttype, Right=dto.Right};
                return result;
            }
        }
        internal class ObjecttypedefinitionConverter: ITypeConverter<int, Objecttypedefinition>
        {
            /// <summary>
            /// Turns a bare id into a stub entity so that AutoMapper can map int members onto
            /// Objecttypedefinition references.
            /// </summary>
            public Objecttypedefinition Convert(int otdid, Objecttypedefinition destination, ResolutionContext context)
            {
                var result = new Objecttypedefinition() { Objecttypedefinitionid = otdid };
                return result;
            }
        }

        /// <summary>
        /// The six extended-attribute converters share one pattern. Object and Objecttypedefinition
        /// become id-only stub entities, and only Value is copied through.
        /// </summary>
        internal class ExtendedboolattributesConverter : ITypeConverter<dtoExtendedboolattributes, Extendedboolattributes>
        {
            public Extendedboolattributes Convert(dtoExtendedboolattributes source, Extendedboolattributes destination, ResolutionContext context)
            {
                var result = new Extendedboolattributes();
                // Only Objectid is set. Other members of the referenced object stay at their
                // defaults until the session resolves the reference.
                result.Object = new Objects() { Objectid = source.Object };
                // The explicit cast to int means the transfer value must fit the entity's int id.
                result.Objecttypedefinition = new Objecttypedefinition() { Objecttypedefinitionid = (int)source.Objecttypedefinition };
                result.Value = source.Value;
                return result;
            }
        }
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
    }
}
