/*
 * Names the products whose installations the manager can describe.
 */
namespace InstallationManager
{
    public enum InstallationEnum
    {
        SimDesigner,
        InstructorApplication,
        PatientMonitor
    }
}
