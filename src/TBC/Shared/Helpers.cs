/*
 * Builds the schema's column entries from a site's Graph column definitions, and turns any object
 * into base64 JSON text and back. Each Process...Column helper copies one type facet into a new
 * ColumnDefinition, and Process adds the name and display name, so the source column's id and
 * other facets are left out. Multi-line columns take the text path, whose facet holds
 * AllowMultipleLines. The base64 pair carries schemas and the configuration as text.
 */
using System;
using System.Text.Json;
using Microsoft.Graph;

namespace TBC.Shared
{
    public static class Helpers
    {
        public static SharePointColumn ProcessTextColumn(ColumnDefinition column) => Process(column, new ColumnDefinition { Text = column.Text });

        public static SharePointColumn ProcessMultiLineColumn(ColumnDefinition column) => ProcessTextColumn(column);

        public static SharePointColumn ProcessNumberColumn(ColumnDefinition column) => Process(column, new ColumnDefinition { Number = column.Number });

        public static SharePointColumn ProcessPersonOrGroupColumn(ColumnDefinition column) => Process(column, new ColumnDefinition { PersonOrGroup = column.PersonOrGroup });

        public static SharePointColumn ProcessDateandTimeColumn(ColumnDefinition column) => Process(column, new ColumnDefinition { DateTime = column.DateTime });

        public static SharePointColumn ProcessBooleanColumn(ColumnDefinition column) => Process(column, new ColumnDefinition { Boolean = column.Boolean });

        public static SharePointColumn ProcessChoiceColumn(ColumnDefinition column) => Process(column, new ColumnDefinition { Choice = column.Choice });

        public static SharePointColumn ProcessLookupColumn(ColumnDefinition column) => Process(column, new ColumnDefinition { Lookup = column.Lookup });

        /// <summary>
        /// Serializes the object as JSON and gives the bytes back as base64 text.
        /// </summary>
        public static string WriteToBinaryFile(object objectToWrite)
        {
            // Serializing by the runtime type keeps every property of the object passed in, which
            // the declared object type would lose.
            return Convert.ToBase64String(JsonSerializer.SerializeToUtf8Bytes(objectToWrite, objectToWrite.GetType()));
        }

        public static T ReadFromBase64Data<T>(string base64Data)
        {
            // Text that is not base64 throws a FormatException here, before any JSON is read.
            return JsonSerializer.Deserialize<T>(Convert.FromBase64String(base64Data));
        }

        private static SharePointColumn Process(ColumnDefinition column, ColumnDefinition typed)
        {
            typed.Name = column.Name;
            typed.DisplayName = column.DisplayName;
            return new SharePointColumn { Name = column.Name, Definition = typed };
        }
    }
}
