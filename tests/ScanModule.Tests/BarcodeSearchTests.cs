using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using cyravik.Client.ScanModule.Models;
using cyravik.Client.ScanModule.Workers;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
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

        /// <summary>
        /// The barcode of a document's first page is looked up on the server (GetQueryResultSet through the
        /// JsonServiceClient with the session cookie) among the groups, which an access rule opens to the
        /// administrators: no group has that name, so the page is marked "not found" and left out of the import.
        /// </summary>
        [Fact]
        public void BarcodeIsLookedUpOnTheServer()
        {
            var session = _host.LoginAdministrator().Usersession;
            using (var client = _host.Client())
            {
                client.SetCookie("Sessionguid", session.Sessionguid);
                var rules = client.Send<LocalAdmin_SetAccessRulesResponse>(new LocalAdmin_SetAccessRules
                {
                    AccessRuleList = new List<dtoConstr> { new dtoConstr { Constraintname = "Scan module groups", Constrainttype = "R", Objecttype = 2, Systemreference = 1,
                        Constritems = new List<dtoConstritems> { new dtoConstritems { Andor = 1, Field = (int)dvStandardField.Object_ID, Operator = ">", Value = "0" } } } }
                });
                client.Send<LocalAdmin_SetAccessRuleAssignmentsResponse>(new LocalAdmin_SetAccessRuleAssignments
                {
                    AssignmentList = new List<dtoGroupsandrules> { new dtoGroupsandrules { Group = 3, Rule = rules.AccessRuleList[0].Constrid, Objecttype = 2, Right = 1 } }
                });
            }
            var page = new SinglePage { IsSelected = true, PageIsValidated = true, IsDocumentPage = true, IsFirstDocumentPage = true, IsLastDocumentPage = true };
            page.AddValues(new Dictionary<string, string> { { "GROUPNAME", "No such group" } });
            var route = new dtoServiceextensionuploadroute
            {
                BarcodeFieldName = "GroupName",
                BarcodeObjecttype = 2,
                BarcodeObjecttypeDefintion = (int)dvStandardField.Object_Name
            };
            var bw = new BackgroundWorker { WorkerReportsProgress = true };

            new BarcodeSearchWorker(bw, new ObservableCollection<SinglePage> { page }, _host.BaseUrl, session, route).BarcodeSearch();

            Assert.Equal("Nicht gefunden!", page.PageValues.Single(v => v.Name == "DOK").Value);
            Assert.True(page.HasErrors);
            Assert.False(page.IsSelected);
        }
    }
}
