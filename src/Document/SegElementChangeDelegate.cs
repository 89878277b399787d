/*
 * Callback signature reporting a changed segment element and its change kind.
 */
using System.Windows;
using SegPlan.Data;

namespace SegPlan.Document {
    public delegate void SegElementChangeDelegate(clsSegElement DataObj, enumElementChangeType type);
}
