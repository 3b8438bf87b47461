/*
 * Two targeting modes for a job template: direct or indirect.
 */
namespace Privobex.Otter.Jobs
{
    public enum JobTemplateTargeting
    {
        Direct,
        Indirect
    }
}
