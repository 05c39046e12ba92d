/*
 * Defines the data shapes that carry server configuration into a generated documentation: users,
 * groups with their member table, the registered system settings, and object types with their
 * parent and field tables. Each property pairs a DataMember order with a Documentation attribute
 * that marks it as a heading, a plain value, a key/value row, a fixed entry or a table column.
 * Parent classes hold child lists marked DocumentationHideList. The row classes for group members,
 * parent objects and field definitions are table layouts whose first member carries the column
 * heads. Only ServerDocumentationObjecttypedefinitions and ServerDocumentationObjecttypes carry
 * DataContract.
 */
using cyravik.Contract;
using cyravik.Contract.Common;
using cyravik.Contract.Documentation;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace cyravik.Services.Documentation.Server
{
    #region Users & Groups

    /// <summary>
    /// One user section: RegionHead opens it on a new page with a sub-index entry, and the scalar
    /// members with Order 2 to 7 after it are marked as plain values.
    /// </summary>
    public class ServerDocumentationUsers
    {
        /// <summary>
        /// HeadStringBeforeValue gives "User" as the text set before the heading value, while
        /// RegionHead itself holds that value.
        /// </summary>
        [DataMember(Order = 1)]
        [Documentation(ContentType = DocumentationContentType.Head, HeadStringBeforeValue = @"User", SubIndex = true, StartNewPage = true)]
        public string RegionHead { get; set; }

        /// <summary>
        /// ValueType String is set here on an int, and below on the bool? members too, so the
        /// ValueType does not follow the CLR type of the property.
        /// </summary>
        [DataMember(Order = 2)]
        [Documentation(ContentType = DocumentationContentType.Value, ValueType = DocumentationValueType.String)]
        public int ID { get; set; }

        /// <summary>
        /// Icon is the only member of this section marked as an Image value; it holds raw bytes
        /// rather than text.
        /// </summary>
        [DataMember(Order = 3)]
        [Documentation(ContentType = DocumentationContentType.Value, ValueType = DocumentationValueType.Image)]
        public byte[] Icon { get; set; }

        [DataMember(Order = 4)]
        [Documentation(ContentType = DocumentationContentType.Value, ValueType = DocumentationValueType.String)]
        public string Name { get; set; }

        [DataMember(Order = 5)]
        [Documentation(ContentType = DocumentationContentType.Value, ValueType = DocumentationValueType.String)]
        public string Description { get; set; }

        /// <summary>
        /// Login and IsWorkflowUser are nullable, so a user can carry no value at all for them,
        /// distinct from false.
        /// </summary>
        [DataMember(Order = 6)]
        [Documentation(ContentType = DocumentationContentType.Value, ValueType = DocumentationValueType.String)]
        public bool? Login { get; set; }

        [DataMember(Order = 7)]
        [Documentation(ContentType = DocumentationContentType.Value, ValueType = DocumentationValueType.String)]
        public bool? IsWorkflowUser { get; set; }

        /// <summary>
        /// Groups and Rights both use Order 10, after a gap from 7, and their lists are marked
        /// DocumentationHideList instead of being given a ContentType.
        /// </summary>
        [DataMember(Order = 10)]
        [Documentation(DocumentationHideList = true)]
        public List<ServerDocumentationUsersGroup> Groups { get; set; }

        [DataMember(Order = 10)]
        [Documentation(DocumentationHideList = true)]
        public List<ServerDocumentationRights> Rights { get; set; }
    }



    /// <summary>
    /// Row shape for the member table of a group, used as the element type of
    /// ServerDocumentationGroups.Users; RegionHead supplies the column heads and the "UsersList"
    /// category, and the four value members follow as columns.
    /// </summary>
    public class ServerDocumentationGroupsUser
    {
        /// <summary>
        /// The four names in TableHeads match the four columns below in order (ID, Icon, Name,
        /// Description); adding or removing a column means updating this list to keep them aligned.
        /// </summary>
        [DataMember(Order = 1)]
        [Documentation(ContentType = DocumentationContentType.TableColumn, TableHeads = @"ID,Icon,Name,Description", Category = "UsersList")]
        public string RegionHead { get; set; }

        /// <summary>
        /// Column widths here are 10, 10, 40 and 40, which add up to 100, so widening one column
        /// without narrowing another moves the total away from 100.
        /// </summary>
        [DataMember(Order = 2)]
        [Documentation(ContentType = DocumentationContentType.TableColumn, ValueType = DocumentationValueType.String, ColumnWidth = 10)]
        public int ID { get; set; }

        [DataMember(Order = 3)]
        [Documentation(ContentType = DocumentationContentType.TableColumn, ValueType = DocumentationValueType.Image, ColumnWidth = 10)]
        public byte[] Icon { get; set; }

        [DataMember(Order = 4)]
        [Documentation(ContentType = DocumentationContentType.TableColumn, ValueType = DocumentationValueType.String, ColumnWidth = 40)]
        public string Name { get; set; }

        /// <summary>
        /// LastItem marks Description as the closing column of the row; it is both the last
        /// declared column and the one with the highest Order.
        /// </summary>
        [DataMember(Order = 5)]
        [Documentation(ContentType = DocumentationContentType.TableColumn, ValueType = DocumentationValueType.String, ColumnWidth = 40, LastItem = true)]
        public string Description { get; set; }

    }

    #endregion


    #region Registered system

    /// <summary>
    /// Registered system settings as one key/value listing split into categories: the Category on
    /// Systemname, Admingroup, Filestoreaddress, Mailconfiguration and Signatureconfig each begins
    /// a group, and the members between them carry no Category of their own.
    /// </summary>
    public class ServerDocumentationRegisteredsystem
    {
        /// <summary>
        /// The first entry opens a new page with a head index entry whose text before the value is
        /// "RegistredSystem", and places the entry under "GeneralSetting".
        /// </summary>
        [DataMember(Order = 1)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, ValueType = DocumentationValueType.String, HeadIndex = true, StartNewPage = true, HeadStringBeforeValue = @"RegistredSystem", Category = "GeneralSetting")]
        public string Systemname { get; set; }

        [DataMember(Order = 2)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, ValueType = DocumentationValueType.String, Font = DocumentationFont.Bold)]
        public string Systemalias { get; set; }

        /// <summary>
        /// Systemreferenceid is an int while marked as a String value, like every other int member
        /// of this class.
        /// </summary>
        [DataMember(Order = 3)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, ValueType = DocumentationValueType.String, Font = DocumentationFont.Bold)]
        public int Systemreferenceid { get; set; }

        [DataMember(Order = 4)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, ValueType = DocumentationValueType.String, Font = DocumentationFont.Bold)]
        public string Systemguid { get; set; }

        /// <summary>
        /// The two color settings are plain strings here; nothing in this class checks their
        /// format.
        /// </summary>
        [DataMember(Order = 5)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, ValueType = DocumentationValueType.String, Font = DocumentationFont.Bold)]
        public string Primarycolor { get; set; }

        [DataMember(Order = 6)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, ValueType = DocumentationValueType.String, Font = DocumentationFont.Bold)]
        public string Secondarycolor { get; set; }

        [DataMember(Order = 7)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, ValueType = DocumentationValueType.String, Font = DocumentationFont.Bold)]
        public string Defaultculture { get; set; }
        /// <summary>
        /// Systemstatus is an int code paired with a translation key prefix ending in a dot;
        /// Deletemode, Mailnewuserpassword and Crypttype follow the same pattern with their own
        /// prefixes.
        /// </summary>
        [DataMember(Order = 8)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String, TranslateString = @"Documentation.RegisteredSystem.Systemstatus.")]
        public int Systemstatus { get; set; }

        [DataMember(Order = 9)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String, TranslateString = @"Documentation.RegisteredSystem.Deletemode.")]
        public int Deletemode { get; set; }

        /// <summary>
        /// CensorValue is set on this member alone in these classes, so Defaultpassword is the one
        /// value flagged for censoring.
        /// </summary>
        [DataMember(Order = 10)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String, CensorValue = true)]
        public string Defaultpassword { get; set; }

        [DataMember(Order = 11)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String, TranslateString = @"Documentation.RegisteredSystem.Mailnewuserpassword.")]
        public int Mailnewuserpassword { get; set; }
        [DataMember(Order = 12)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String)]
        public string Systemurl { get; set; }

        /// <summary>
        /// Admingroup begins the "AccessControl" category and, unlike the group names that follow
        /// it, has no Bold font.
        /// </summary>
        [DataMember(Order = 13)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, ValueType = DocumentationValueType.String, Category = "AccessControl")]
        public string Admingroup { get; set; }

        [DataMember(Order = 14)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String)]
        public string Importgroup { get; set; }

        [DataMember(Order = 15)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String)]
        public string Deleteadmingroup { get; set; }

        [DataMember(Order = 16)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String)]
        public string Workflowadmingroup { get; set; }

        [DataMember(Order = 17)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String)]
        public string Workflowrolesadmingroup { get; set; }

        [DataMember(Order = 18)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String)]
        public string Constraintsadmingroup { get; set; }

        [DataMember(Order = 19)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String)]
        public string Rightsadmingroup { get; set; }

        [DataMember(Order = 20)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String)]
        public string Externalusergroup { get; set; }

        /// <summary>
        /// Filestoreaddress begins "FileSystemConfiguration" in the same way, without Bold, while
        /// the three addresses after it are Bold.
        /// </summary>
        [DataMember(Order = 21)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, ValueType = DocumentationValueType.String, Category = "FileSystemConfiguration")]
        public string Filestoreaddress { get; set; }

        [DataMember(Order = 22)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String)]
        public string Objectlogdbaddress { get; set; }

        [DataMember(Order = 23)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String)]
        public string Importstoreaddress { get; set; }

        [DataMember(Order = 24)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String)]
        public string Importlogdbaddress { get; set; }

        [DataMember(Order = 25)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String, TranslateString = @"Documentation.RegisteredSystem.Crypttype.")]
        public int Crypttype { get; set; }

        /// <summary>
        /// Mailconfiguration is a nested object rather than a scalar, yet it is declared as a
        /// String key/value; StartNewTable begins a new table for the "E-MailConfiguration"
        /// category.
        /// </summary>
        [DataMember(Order = 26)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String, Category = "E-MailConfiguration", StartNewTable = true)]
        public dvMailConfiguration Mailconfiguration { get; set; }

        /// <summary>
        /// Signatureconfig also holds a nested object under its own category but, unlike
        /// Mailconfiguration, does not set StartNewTable.
        /// </summary>
        [DataMember(Order = 27)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String, Category = "SignatureConfiguration")]
        public dvDigitalSignatureConfiguration Signatureconfig { get; set; }

    }

    #endregion


    #region Object Type

    /// <summary>
    /// Row shape for the parent object table of an object type, with three columns whose widths 5,
    /// 60 and 35 add up to 100.
    /// </summary>
    public class ServerDocumentationParentObject
    {
        /// <summary>
        /// TableHeads lists ID, Name and Iconselected, one per column below; this table sets
        /// HeadIndex, whereas the group member table sets a Category instead.
        /// </summary>
        [DataMember(Order = 1)]
        [Documentation(ContentType = DocumentationContentType.TableColumn, TableHeads = @"ID,Name,Iconselected", HeadIndex = true)]
        public string RegionHead { get; set; }

        [DataMember(Order = 2)]
        [Documentation(ContentType = DocumentationContentType.TableColumn, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String, ColumnWidth = 5)]
        public int Objecttypeid { get; set; }

        [DataMember(Order = 3)]
        [Documentation(ContentType = DocumentationContentType.TableColumn, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String, ColumnWidth = 60)]
        public string Name { get; set; }

        [DataMember(Order = 4)]
        [Documentation(ContentType = DocumentationContentType.TableColumn, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.Image, ColumnWidth = 35, LastItem = true)]
        public byte[] Iconselected { get; set; }
    }

    /// <summary>
    /// DataContract makes DataContractSerializer honour the DataMember attributes on this class, so
    /// only the marked members are serialized, sorted by their Order values.
    /// </summary>
    [DataContract]
    public class ServerDocumentationObjecttypedefinitions
    {
        /// <summary>
        /// Six heads for six columns, whose widths 10, 10, 17, 25, 25 and 13 add up to 100.
        /// </summary>
        [DataMember(Order = 1)]
        [Documentation(ContentType = DocumentationContentType.TableColumn, TableHeads = @"ID,Type,Category,Name,Prompt,Required", HeadIndex = true)]
        public string RegionHead { get; set; }

        [DataMember(Order = 2)]
        [Documentation(ContentType = DocumentationContentType.TableColumn, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String, ColumnWidth = 10)]
        public int Objecttypedefinitionid { get; set; }

        [DataMember(Order = 3)]
        [Documentation(ContentType = DocumentationContentType.TableColumn, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String, ColumnWidth = 10)]
        public string Type { get; set; }

        /// <summary>
        /// Category is declared third, matching its place in TableHeads, but its Order is 7, so
        /// DataContractSerializer writes it after Required, which has Order 6.
        /// </summary>
        [DataMember(Order = 7)]
        [Documentation(ContentType = DocumentationContentType.TableColumn, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String, ColumnWidth = 17)]
        public string Category { get; set; }

        [DataMember(Order = 4)]
        [Documentation(ContentType = DocumentationContentType.TableColumn, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String, ColumnWidth = 25)]
        public string Fieldname { get; set; }

        [DataMember(Order = 5)]
        [Documentation(ContentType = DocumentationContentType.TableColumn, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String, ColumnWidth = 25)]
        public string Prompt { get; set; }

        /// <summary>
        /// Required is nullable; LastItem sits on it because it is the last declared column,
        /// although Category carries the highest Order.
        /// </summary>
        [DataMember(Order = 6)]
        [Documentation(ContentType = DocumentationContentType.TableColumn, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String, LastItem = true, ColumnWidth = 13)]
        public bool? Required { get; set; }
    }

    /// <summary>
    /// One object type section: a heading on a new page, its scalar settings as values, the XML
    /// template as a key/value row in its own table, then the parent object and field definition
    /// lists.
    /// </summary>
    [DataContract]
    public class ServerDocumentationObjecttypes
    {
        /// <summary>
        /// The heading text before the value is "Objecttype" and adds a head index entry, whereas
        /// the user and group sections use a sub-index.
        /// </summary>
        [DataMember(Order = 1)]
        [Documentation(ContentType = DocumentationContentType.Head, HeadStringBeforeValue = @"Objecttype", HeadIndex = true, StartNewPage = true)]
        public string NewObjectInd { get; set; }

        [DataMember(Order = 2)]
        [Documentation(ContentType = DocumentationContentType.Value, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String)]
        public int Objecttypeid { get; set; }

        [DataMember(Order = 3)]
        [Documentation(ContentType = DocumentationContentType.Value, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String)]
        public string Name { get; set; }

        [DataMember(Order = 4)]
        [Documentation(ContentType = DocumentationContentType.Value, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String)]
        public string Internalname { get; set; }

        [DataMember(Order = 5)]
        [Documentation(ContentType = DocumentationContentType.Value, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.Image)]
        public byte[] Iconselected { get; set; }

        /// <summary>
        /// Typeidentifier is a string yet also gets a translation key prefix, so these prefixes are
        /// not tied to int codes alone.
        /// </summary>
        [DataMember(Order = 6)]
        [Documentation(ContentType = DocumentationContentType.Value, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String, TranslateString = @"Documentation.Objecttypes.Typeidentifier.")]
        public string Typeidentifier { get; set; }

        [DataMember(Order = 7)]
        [Documentation(ContentType = DocumentationContentType.Value, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String)]
        public string Updatekeyfields { get; set; }

        /// <summary>
        /// Updateloctype is a nullable int while Versionincrementstyle below is not, so only this
        /// code can be absent; both use translation key prefixes.
        /// </summary>
        [DataMember(Order = 8)]
        [Documentation(ContentType = DocumentationContentType.Value, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String, TranslateString = @"Documentation.Objecttypes.Updateloctype.")]
        public int? Updateloctype { get; set; }

        [DataMember(Order = 9)]
        [Documentation(ContentType = DocumentationContentType.Value, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.String, TranslateString = @"Documentation.Objecttypes.Versionincrementstyle.")]
        public int Versionincrementstyle { get; set; }

        /// <summary>
        /// Xmltemplate holds XML as a string and is marked Xelement; it switches from plain values
        /// to a key/value row in a new table and is the only member here with WrapRow.
        /// </summary>
        [DataMember(Order = 10)]
        [Documentation(ContentType = DocumentationContentType.KeyValue, Font = DocumentationFont.Bold, ValueType = DocumentationValueType.Xelement,  StartNewTable = true, WrapRow = true)]
        public string Xmltemplate { get; set; }

        /// <summary>
        /// ParentObject rows use ServerDocumentationParentObject and Objecttypedefinitions rows use
        /// ServerDocumentationObjecttypedefinitions; both lists are hidden as lists, and the
        /// definitions list also carries ContentType Head.
        /// </summary>
        [DataMember(Order = 11)]
        [Documentation(DocumentationHideList = true)]
        public List<ServerDocumentationParentObject> ParentObject { get; set; }

        [DataMember(Order = 12)]
        [Documentation(ContentType = DocumentationContentType.Head, DocumentationHideList = true)]
        public List<ServerDocumentationObjecttypedefinitions> Objecttypedefinitions { get; set; }
    }

    #endregion

    #region Group

    /// <summary>
    /// One group section, laid out like a user section with a "Group" heading on a new page,
    /// followed by its members as rows of ServerDocumentationGroupsUser.
    /// </summary>
    public class ServerDocumentationGroups
    {
        [DataMember(Order = 1)]
        [Documentation(ContentType = DocumentationContentType.Head, HeadStringBeforeValue = @"Group", SubIndex = true, StartNewPage = true)]
        public string RegionHead { get; set; }

        [DataMember(Order = 2)]
        [Documentation(ContentType = DocumentationContentType.Value, ValueType = DocumentationValueType.String)]
        public int ID { get; set; }

        [DataMember(Order = 3)]
        [Documentation(ContentType = DocumentationContentType.Value, ValueType = DocumentationValueType.Image)]
        public byte[] Icon { get; set; }

        [DataMember(Order = 4)]
        [Documentation(ContentType = DocumentationContentType.Value, ValueType = DocumentationValueType.String)]
        public string Name { get; set; }

        [DataMember(Order = 5)]
        [Documentation(ContentType = DocumentationContentType.Value, ValueType = DocumentationValueType.String)]
        public string Description { get; set; }

        [DataMember(Order = 6)]
        [Documentation(ContentType = DocumentationContentType.Value, ValueType = DocumentationValueType.String)]
        public bool? Login { get; set; }

        /// <summary>
        /// Linked is a plain bool with ContentType Fixed, unlike the nullable Login above, and uses
        /// Order 8, leaving 7 unused.
        /// </summary>
        [DataMember(Order = 8)]
        [Documentation(ContentType = DocumentationContentType.Fixed, ValueType = DocumentationValueType.String)]
        public bool Linked { get; set; }

        /// <summary>
        /// Users is the list whose rows fill the table laid out by ServerDocumentationGroupsUser,
        /// under its "UsersList" category.
        /// </summary>
        [DataMember(Order = 10)]
        [Documentation(DocumentationHideList = true)]
        public List<ServerDocumentationGroupsUser> Users { get; set; }
    }

    #endregion


}
