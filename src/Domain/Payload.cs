/*
 * Groups an owner with a list of pickup entries, each carrying manifest, volume, type, track, spot
 * and box values.
 */
using System;
using System.Collections.Generic;

namespace QuabeVan.Domain
{
    public class Payload
    {
        public Owner Owner { get; set; }
        public List<PickupInfo> Items { get; set; }
    }

    public class PickupInfo

    {
        public string Manifest { get; set; }
        public double Volume { get; set; }
        public string Type { get; set; }
        public string Track { get; set; }
        public string Spot { get; set; }
        public int? Box { get; set; }
    }
}
