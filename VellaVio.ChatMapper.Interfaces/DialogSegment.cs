/*
 * Holds one dialog segment as a list of steps, where each step pairs a step kind and a markup tag
 * with its string data.
 */
using System.Collections.Generic;
using VellaVio.ChatMapper.Interfaces;

namespace VellaVio.ChatMapper.Interfaces
{
    public class DialogSegment
    {
        public DialogSegment()
        {
            // Starts with an empty list so steps can be added without a null check.
            Steps = new List<DialogStep>();
        }
        public List<DialogStep> Steps { get; set; }


    }
    public class DialogStep
    {
        public DialogStep(DialogStepType stepType,DialogMarkupTags tag,string data)
        {
            StepType = stepType;
            DialogMarkupTag = tag;
            Data = data;
        }
        public DialogStepType StepType { get; set; }
        public DialogMarkupTags DialogMarkupTag { get; set; }
        public string Data { get; set; }
    }
}
