/*
 * Builds one AutoMapper configuration that maps data objects to DTOs and DTOs back to data
 * objects. It then checks the configuration and stores the mapper in a static property.
 * AutoMapperInstance stays null until CreateMappings has run, so CreateMappings must be called
 * first. Calling it again builds a new mapper and replaces the old one. Version members become
 * strings on the DTO side. Members that have no source are marked as ignored so that the check
 * passes.
 */
using AutoMapper;
using cyravik.Admin.Data;
using static cyravik.Admin.Licensing.LicenseReader;
using cyravik.AdminContract.Common;
using System;
using dto = cyravik.AdminContract.Dto;
using dvLicensing = cyravik.Licensing;
using dvAdminOps = cyravik.AdminContract.Operations;
using dvAdminCommon = cyravik.AdminContract.Common;
using dvCommon = cyravik.Contract.Common;

namespace cyravik.Admin.Common
{
    public class MappingHelper
    {
        public static Mapper AutoMapperInstance { get; private set; }

        public static void CreateMappings()
        {

            var mapperConfiguration = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<DatabaseConnection, dto.dtoDatabaseConnection>();
                cfg.CreateMap<ProductConfiguration, dto.dtoProductConfiguration>();
                // Each Version is turned into its string form through ToString, because the DTO
                // holds these members as strings.
                cfg.CreateMap<InstalledProduct, dto.dtoInstalledProduct>()
                    .ForMember(ip => ip.RunningVersion, opt => opt.MapFrom(s => s.RunningVersion.ToString()))
                    .ForMember(ip => ip.DataVersion, opt => opt.MapFrom(s => s.DataVersion.ToString()))
                    .ForMember(ip => ip.InstalledVersion, opt => opt.MapFrom(s => s.InstalledVersion.ToString()));

                // IsLoggedIn comes from SessionId, not from a stored flag. An empty or null
                // SessionId gives false, and any other value gives true.
                cfg.CreateMap<AdminUserSession, dto.dtoUserAccount>().ForMember(d => d.IsLoggedIn, opt => opt.MapFrom(s => !string.IsNullOrEmpty(s.SessionId)));

                cfg.CreateMap<dvLicensing.License, dto.dtoLicenseDetails>();
                cfg.CreateMap<dvLicensing.LicensePosition, dto.dtoLicensePosition>();
                // The member names differ here, so ProductLicense has to be sent to License by
                // hand.
                cfg.CreateMap<LicenseReaderElement, dto.dtoLicenseContainer>().ForMember(dest => dest.License, opt => opt.MapFrom(src => src.ProductLicense));
                cfg.CreateMap<ProcessingStep, dto.dtoProcessingStep>();

                // A backup product records the running version, not the installed or data version.
                // ServerBackupInstruction has no source on InstalledProduct.
                cfg.CreateMap<InstalledProduct, dvBackupProduct>()
                    .ForMember(x => x.Version, opt => opt.MapFrom(s => s.RunningVersion.ToString()))
                    .ForMember(x => x.ServerBackupInstruction, opt => opt.Ignore());

                cfg.CreateMap<InstallConfiguration, dto.dtoInstallConfiguration>();
                cfg.CreateMap<DatabaseSource, dto.dtoDatabaseSource>();

                // IsChanged is left out, so a DTO never sets the change flag on the target.
                cfg.CreateMap<dto.dtoProductConfiguration, ProductConfiguration>()
                .ForMember(x => x.IsChanged, opt => opt.Ignore());
                // This same-type map lets one ProductConfiguration be copied onto another
                // instance.
                cfg.CreateMap<ProductConfiguration, ProductConfiguration>();

                cfg.CreateMap<dto.dtoDatabaseConnection, DatabaseConnection>()
               .ForMember(x => x.IsChanged, opt => opt.Ignore());

                // The ignored members have no counterpart on the DTO, so they keep whatever value
                // the target already has.
                cfg.CreateMap<dto.dtoInstallConfiguration, InstallConfiguration>()
                    .ForMember(x => x.SkipSystemName, opt => opt.Ignore())
                    .ForMember(x => x.AllowedDatabaseTypes, opt => opt.Ignore())
                    .ForMember(x => x.LicenseFile, opt => opt.Ignore())
                    .ForMember(x => x.Result_ApiConnection, opt => opt.Ignore());

                // StartInstallation only supplies the installation settings it shares with
                // InstallConfiguration. Result, progress and connection members have no source in
                // the request and are ignored.
                cfg.CreateMap<dvAdminOps.InstalledProducts.StartInstallation, InstallConfiguration>()
                    .ForMember(x => x.LicenseFile, opt => opt.Ignore())
                    .ForMember(x => x.Result_ApiConnection, opt => opt.Ignore())
                    .ForMember(x => x.OrganisationalSubfolder, opt => opt.Ignore())
                    .ForMember(x => x.ClientUrl, opt => opt.Ignore())
                    .ForMember(x => x.Finished, opt => opt.Ignore())
                    .ForMember(x => x.Progressing, opt => opt.Ignore())
                    .ForMember(x => x.ConnectionKey, opt => opt.Ignore())
                    .ForMember(x => x.SkipSystemName, opt => opt.Ignore())
                    .ForMember(x => x.AllowedDatabaseTypes, opt => opt.Ignore());

                cfg.CreateMap<dto.dtoDatabaseSource, DatabaseSource>()
               .ForMember(x => x.IsChanged, opt => opt.Ignore());

            });

            // This check throws if any destination member is neither mapped nor ignored. Because
            // it runs before the assignment below, a failed check leaves AutoMapperInstance
            // unchanged.
            mapperConfiguration.AssertConfigurationIsValid();
            AutoMapperInstance = new Mapper(mapperConfiguration);

        }


    }


    class ResolverHelper
    {
    }
}
