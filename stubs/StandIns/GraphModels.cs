// Stand-in for the Microsoft Graph .NET SDK v4's models (NuGet Microsoft.Graph, see GraphClient.cs):
// only the properties that the app names; as in v4, what a model does not name is kept in AdditionalData,
// so that it is sent back as it came.
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Microsoft.Graph
{
    public class GraphObject
    {
        [JsonExtensionData]
        public IDictionary<string, object> AdditionalData { get; set; }
    }

    public class Entity : GraphObject
    {
        public string Id { get; set; }
    }

    public class User : Entity
    {
    }

    public class Site : Entity
    {
        public string Name { get; set; }
        public string WebUrl { get; set; }
    }

    public class ItemReference : Entity
    {
    }

    public class List : Entity
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string WebUrl { get; set; }

        [JsonPropertyName("list")]
        public ListInfo ListInfo { get; set; }

        public ListColumnsCollectionPage Columns { get; set; }
    }

    public class ListInfo : GraphObject
    {
        public string Template { get; set; }
        public bool? Hidden { get; set; }
        public bool? ContentTypesEnabled { get; set; }
    }

    public class ColumnDefinition : Entity
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public TextColumn Text { get; set; }
        public NumberColumn Number { get; set; }
        public PersonOrGroupColumn PersonOrGroup { get; set; }
        public DateTimeColumn DateTime { get; set; }
        public BooleanColumn Boolean { get; set; }
        public ChoiceColumn Choice { get; set; }
        public LookupColumn Lookup { get; set; }
    }

    public class TextColumn : GraphObject
    {
        public bool? AllowMultipleLines { get; set; }
    }

    public class NumberColumn : GraphObject
    {
    }

    public class PersonOrGroupColumn : GraphObject
    {
    }

    public class DateTimeColumn : GraphObject
    {
    }

    public class BooleanColumn : GraphObject
    {
    }

    /// <summary>
    /// Graph's ChoiceColumn names choices, allowTextEntry and displayAs; this one names none, so
    /// they come back in AdditionalData as JsonElement values.
    /// </summary>
    public class ChoiceColumn : GraphObject
    {
    }

    public class LookupColumn : GraphObject
    {
        public string ListId { get; set; }
        public string ColumnName { get; set; }
    }

    public class CollectionPage<T> : List<T>
    {
        public string NextPageLink { get; set; }
    }

    public class ListColumnsCollectionPage : CollectionPage<ColumnDefinition>
    {
    }
}
