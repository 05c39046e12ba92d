using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using cyravik.Client.ScanModule.Models;
using cyravik.Client.ScanModule.Workers;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Contract.Operations.SecurityFunctions;
using Server.Tests;
using ServiceStack;
using Xunit;

namespace ScanModule.Tests
{
    [Collection("server")]
    public class BarcodeSearchTests
    {
        private readonly ServerHost _host;

        public BarcodeSearchTests(ServerHost host)
        {
            _host = host;
        }

        private static SinglePage FirstPageWithBarcode(string value)
        {
            var page = new SinglePage { IsSelected = true, PageIsValidated = true, IsDocumentPage = true, IsFirstDocumentPage = true, IsLastDocumentPage = true };
            page.AddValues(new Dictionary<string, string> { { "DOCNO", value } });
            return page;
        }

        /// <summary>
        /// Each document's barcode is looked up on the server (GetQueryResultSet through the JsonServiceClient with the
        /// session cookie) among the documents by name: a document found gives PAT (its description) and DOK (its
        /// name); an unknown barcode is marked not found and its page left out of the import.
        /// </summary>
        [Fact]
        public void BarcodeIsLookedUpOnTheServer()
        {
            var session = _host.LoginAdministrator().Usersession;
            string barcode = "BC-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var client = _host.Client())
            {
                client.SetCookie("Sessionguid", session.Sessionguid);
                // The administrators may create and read documents (an access rule on all of them); the document
                // whose name is the barcode.
                var rules = client.Send<LocalAdmin_SetAccessRulesResponse>(new LocalAdmin_SetAccessRules
                {
                    AccessRuleList = new List<dtoConstr> { new dtoConstr { Objecttype = 3, Constrainttype = "R", Constraintname = "Scan documents " + barcode, Systemreference = 1,
                        Constritems = new List<dtoConstritems> { new dtoConstritems { Field = (int)dvStandardField.Object_Name, Operator = "=", Value = "*" } } } }
                });
                client.Send<LocalAdmin_SetAccessRuleAssignmentsResponse>(new LocalAdmin_SetAccessRuleAssignments
                {
                    AssignmentList = new List<dtoGroupsandrules> { new dtoGroupsandrules { Group = 3, Rule = rules.AccessRuleList.Single().Constrid, Objecttype = 3, Right = 16579071 } }
                });
                client.Send<SetObjectResponse>(new SetObject { ObjectToSave = new dtoObjects { Objecttype = 3, Name = barcode, Description = "Invoice 4711", Systemreference = 1 } });
            }
            var found = FirstPageWithBarcode(barcode);
            var unknown = FirstPageWithBarcode("BC-unknown");
            var route = new dtoServiceextensionuploadroute
            {
                BarcodeFieldName = "DocNo",
                BarcodeObjecttype = 3,
                BarcodeObjecttypeDefintion = (int)dvStandardField.Object_Name
            };
            var bw = new BackgroundWorker { WorkerReportsProgress = true };

            new BarcodeSearchWorker(bw, new ObservableCollection<SinglePage> { found, unknown }, _host.BaseUrl, session, route).BarcodeSearch();

            Assert.Equal(barcode, found.PageValues.Single(v => v.Name == "DOK").Value);
            Assert.Equal("Invoice 4711", found.PageValues.Single(v => v.Name == "PAT").Value);
            Assert.True(found.IsSelected);
            Assert.Equal("Nicht gefunden!", unknown.PageValues.Single(v => v.Name == "DOK").Value);
            Assert.True(unknown.HasErrors);
            Assert.False(unknown.IsSelected);
        }
    }
}
