using System;
using System.IO;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Configuration;
using cyravik.AdminContract.Dto;
using Xunit;

namespace Contract.Tests
{
    public class ProductConfigurationTests : IDisposable
    {
        /// <summary>
        /// A fresh random name per instance. xUnit creates one instance per test, so tests never
        /// share the file.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dvsettings");

        public void Dispose()
        {
            if (File.Exists(_file)) File.Delete(_file);
        }

        private static dtoProductConfiguration Sample()
        {
            return new dtoProductConfiguration
            {
                HttpPort = 8081,
                HttpsAliasName = "cyravik",
                ConnectionString = "Host=127.0.0.1;Database=cyr;Username=cyravik",
                ConnectionDatabaseEngine = dvDatabaseEngine.PostgreSQL,
                SelectedExpressionEvaluator = dvConditionEvaluator.DynamicExpressoEvaluator,
            };
        }

        [Fact]
        public void EncryptedSettingsFileReadsBackAndHidesItsContent()
        {
            // true writes the file encrypted, so neither the key names nor the host may appear as
            // text.
            ProductConfigurationHelper.WriteProductConfiguration(_file, Sample(), true);

            var text = File.ReadAllText(_file);
            Assert.DoesNotContain("ConnectionString", text);
            Assert.DoesNotContain("127.0.0.1", text);

            var read = ProductConfigurationHelper.ReadProductConfiguration(_file);
            Assert.Equal(8081, read.HttpPort);
            Assert.Equal("cyravik", read.HttpsAliasName);
            Assert.Equal("Host=127.0.0.1;Database=cyr;Username=cyravik", read.ConnectionString);
            Assert.Equal(dvDatabaseEngine.PostgreSQL, read.ConnectionDatabaseEngine);
            Assert.Equal(dvConditionEvaluator.DynamicExpressoEvaluator, read.SelectedExpressionEvaluator);
        }

        [Fact]
        public void PlainSettingsFileStoresEnumsByNameAndIsReadToo()
        {
            // false writes plain JSON, with enums stored as their names rather than numbers.
            ProductConfigurationHelper.WriteProductConfiguration(_file, Sample(), false);

            Assert.Contains("\"ConnectionDatabaseEngine\":\"PostgreSQL\"", File.ReadAllText(_file));
            Assert.Equal(dvDatabaseEngine.PostgreSQL, ProductConfigurationHelper.ReadProductConfiguration(_file).ConnectionDatabaseEngine);
        }

        [Fact]
        public void MissingSettingsFileGivesNull()
        {
            // A missing file yields null, not an exception.
            Assert.Null(ProductConfigurationHelper.ReadProductConfiguration(_file));
        }
    }
}
