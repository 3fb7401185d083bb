/*
 * Names the kind of a DialogStep, stored in its StepType property.
 */
namespace VellaVio.ChatMapper.Interfaces
{
    public enum DialogStepType
    {
        Text,
        Picture,
        Input
    }
}
