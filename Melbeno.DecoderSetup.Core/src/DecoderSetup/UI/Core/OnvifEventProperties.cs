/*
 * Holds an ONVIF event service's properties as lists of strings plus a topic set string, with a
 * separate int count for each list. Every list and the string start empty, not null. Nothing in
 * the class keeps a count equal to its list's Count.
 */
using System;
using System.Collections.Generic;
using DecoderLib;
namespace DecoderSetup.UI.Core
{
    public class OnvifEventProperties
    {
        public List<string> TopicNamespaceLocation { get; set; } = new();
        public int SizeTopicNamespaceLocation { get; set; }
        public string TopicSet { get; set; } = "";
        public bool FixedTopicSet { get; set; }
        public List<string> TopicExpressionDialect { get; set; } = new();
        public int SizeTopicExpressionDialect { get; set; }
        public List<string> MessageContentFilterDialect { get; set; } = new();
        public int SizeMessageContentFilterDialect { get; set; }
        public List<string> ProducerPropertiesFilterDialect { get; set; } = new();
        public int SizeProducerPropertiesFilterDialect { get; set; }
        public List<string> MessageContentSchemaLocation { get; set; } = new();
        public int SizeMessageContentSchemaLocation { get; set; }
    }
}
