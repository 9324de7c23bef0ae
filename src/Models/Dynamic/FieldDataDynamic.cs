/*
 * Describes a dynamic form. FieldDataDynamic holds a file-upload flag, the Field definitions and
 * Table2 rows that pair a control name with a default width. Each Field ties a control to a
 * server, database, table and column, with a separate source for reading. It also carries layout
 * values, mandatory and read-only flags, formula labels and print settings, and, through
 * VisibleItems, which child fields show for each parent value.
 */
using System;
using System.Collections.Generic;
using System.Web;
namespace AdminPanelAPI.Models.Dynamic
{
    public class FieldDataDynamic
    {
        public bool IsFileUpload { get; set; }
        public List<Field> Fields { get; set; }
        public List<Table2> Table2 { get; set; }

    }
    public class Table2
    {
        public string ControlName { get; set; }
        public string DefaultWidth { get; set; }
    }
    public class Field
    {
        public double FieldID { get; set; }
        public double ModuleID { get; set; }
        public string ModuleName { get; set; }        
        public string FieldName { get; set; }
        public string FieldType { get; set; }        
        public string ServerName { get; set; }
        public string Dbname { get; set; }
        public string TabName { get; set; }
        public string Colname { get; set; }
        public bool IsActive { get; set; }
        public string CreatedBy { get; set; }
        public string Createdon { get; set; }
        public double Seqno { get; set; }
        public bool IsMainCol { get; set; }
        public string Width { get; set; }
        public bool IsMandatory { get; set; }

        public string ValueType { get; set; }
        
        /// <summary>
        /// Positions are ints, while Width and Height stay strings, so sizes pass through without
        /// any numeric check.
        /// </summary>
        public int LeftPos { get; set; }
        public int TopPos { get; set; }

        public string Height { get; set; }
        public bool IsDependent { get; set; }
        public string ParentID { get; set; }        
        public bool DefaultVisible {get; set;}
        public string ReadServername {get; set;}
        public string ReadDbname {get; set;}
        public string ReadTablename {get; set;}
        public string Readcolname {get; set;}
        /// <summary>
        /// These flags default to false and WatermarkText to an empty string, so a field sent
        /// without them has IsFormulaApply off, no field name or watermark printing, and is not
        /// read-only.
        /// </summary>
        public bool IsFormulaApply { get; set; } = false;
        public List<Formulas1> Formula {get; set;}
        public bool IsFieldNamePrint {get; set;} = false;
        public bool IsWatermarkPrint {get; set;} = false;
        public string WatermarkText {get; set;} = "";
        public bool IsReadonly {get; set;} = false;

        public VisibleItems Items { get; set; }

    }
    public class Formulas1
    {
        public string label { get; set; }
    }
    public class DynamicTable
    {
        public string FieldHeading { get; set; }
        public string FieldValue {get; set;}
        

    }
    
}
