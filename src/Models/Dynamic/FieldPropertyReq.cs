/*
 * Request and response shapes for editing a module's field properties. FieldPropertyReq sends
 * per-field placement for the form grid, the search grid, the PDF and the card.
 * FieldPropertyResponse groups FieldProp key entries by tab name, and UpdateFieldPropReq sends a
 * flat list of the same FieldProp back. The other types carry table listings, per-button column
 * visibility, uploaded file lists with their links, and the parent-value to child-field map used
 * by Field.Items.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace AdminPanelAPI.Models.Dynamic
{
    public class FieldPropertyReq
    {
        public string Userid {get; set;}
        public int ModuleId { get; set; }
        /// <summary>
        /// Type defaults to an empty string rather than null.
        /// </summary>
        public string Type { get; set; } = "";
        public List<FieldData> fields { get; set; }
    }
    public class FieldData
    {
        public int FieldID {get; set;}
        /// <summary>
        /// Row, column and size values here are strings, while Zindex and the card positions are
        /// ints, so only those must arrive as numbers.
        /// </summary>
        public string Rownum {get; set;}
        public string Colnum {get; set;}
        
        public string SearchRownum { get; set; }
        public string SearchColnum { get; set; }
        
        public string SearchHeight {get; set;}
        public string SearchWidth {get; set;}
        public string Height {get; set;}
        public string Width {get; set;}
        /// <summary>
        /// Defaults to false, so a field sent without this flag is not marked as a PDF column.
        /// </summary>
        public bool IsPDFCol { get; set; } = false;
        public int Zindex { get; set; }
        public string PDFRownum {get; set;}
        public string PDFColnum {get; set;}
        public string PDFHeight {get; set;} 
        public string PDFWidth {get; set;}
        
        public int CardRownum { get; set; }
        public int CardColnum { get; set; }
    }
    public class FieldPropertyResponse
    {
         public List<Tabnames> Tabdata {get; set;}
    }
    public class Tabnames
    {
        public string Tabname {get; set;}        
        public List<FieldProp> fieldProperty {get; set;}
    }
    public class FieldProp
    {
        /// <summary>
        /// Each property is a key with a type, a value and a group label, and values adds a list of
        /// plain strings.
        /// </summary>
        public string Keyname {get; set;}
        public string KeyType {get; set;}
        public string KeyValue {get; set;}
        public string KeyGroup {get; set;}
        public List<ValuesArray> values {get; set;}
    }
    public class ValuesArray
    {
        public string Value {get; set;}
    }
    public class TableColumnRequest
    {
        public string Userid {get; set;}
        public string type {get; set;}
        public string databaseName {get; set;}
        public List<TableList> tablelist {get; set;}
    }
    public class TablesList
    {
        public string tableName {get; set;}
    }
    public class UpdateFieldPropReq
    {
        public string Userid {get; set;}
        public List<FieldProp> fieldProperty {get; set;}
    }
    public class UpdateTabcolvisibleReq
    {
        public string Userid {get; set;}
        public int ModuleID {get; set;}
        public int ButtonID {get; set;}
        public List<ColumnsList> columnslist {get; set;}
    }
    public class ColumnsList
    {
        public string colname {get; set;}
        public bool IsDisplay {get; set;}
    }
    public class UploadFileResponse
    {
        public bool IsEncrypted { get; set; }
        public string Encryptedtext  { get; set; }
        
        public string ErrorMsg { get; set; }
        public List<FileList> files  { get; set; }
    }
    public class FileList
    {
        public string Type  { get; set; }
        public string Filename  { get; set; }
        public string FileLink  { get; set; }
        public string Uploadedon  { get; set; }
        public string UploadedBy { get; set; }
        public string Dellink { get; set; }
        public string Approvelink { get; set; }
    }

    public class VisibleItems
    {
        /// <summary>
        /// Maps each parentvalue to its child field ids with a visibility flag each; Field.Items
        /// uses this shape.
        /// </summary>
        public List<ParentValues> parentValues { get; set; }
    }

    public class ParentValues
    {
        public string parentvalue { get; set; }
        public List<Childfields> childfields { get; set; }
    }

    public class Childfields
    {
        public string ChildFieldID { get; set; }
        public bool IsVisible { get; set; }
    }
}
