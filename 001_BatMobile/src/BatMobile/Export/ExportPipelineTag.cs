/*
 * Tag keys for export pipelines; ContainerId is the only key.
 */
namespace BatMobile.Export
{
    public enum ExportPipelineTag
    {
        ContainerId
    }
}
