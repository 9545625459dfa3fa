namespace JalroNia.VisualStudio.DataTools.Wizards
{
	using System;
	using System.Collections.Generic;
	using EnvDTE;

    /// <summary>
    /// The interface collects replacement params for the project/item which is generated.
    /// An example of usage is each project template extracting custom parameters from a .vstemplate file and displaying them to the user in a wizard,
    /// and passing the data back to the template.
    /// </summary>
    public class IWizardImplementation : Microsoft.VisualStudio.TemplateWizard.IWizard
    {
        /// <summary>
        /// These values are set elsewhere before the template runs and are handed to it through the
        /// replacement dictionary.
        /// </summary>
        internal static string ConnectionString = string.Empty;
        internal static string GeneratedPerfWizardOptions = string.Empty;
        internal static string Concatenate = string.Empty;
        private const string footprint = "$Revision:   1.4  $";


        public void BeforeOpeningFile(ProjectItem projectItem)
        {
            // nop
        }

        public void ProjectFinishedGenerating(Project project)
        {
            // nop
        }

        public void ProjectItemFinishedGenerating(ProjectItem projectItem)
        {
            // nop
        }

        public void RunFinished()
        {
            // nop
        }

        public void RunStarted(Object automationObject, Dictionary<string, string> replacementsDictionary, Microsoft.VisualStudio.TemplateWizard.WizardRunKind runKind, Object[] customParams)
        {
            try
            {
                // Add throws ArgumentException if a key is already present; the error is shown and
                // any remaining keys are not added.
                replacementsDictionary.Add("$ConnectionString$", IWizardImplementation.ConnectionString);
                replacementsDictionary.Add("$Concatenate$", IWizardImplementation.Concatenate);
                replacementsDictionary.Add("$GeneratedPerfWizardOptions$", IWizardImplementation.GeneratedPerfWizardOptions);
            }
            catch (ArgumentException e)
            {
                System.Windows.Forms.MessageBox.Show(e.ToString());
            }
        }

        /// <summary>
        /// Every item of the template is added.
        /// </summary>
        public bool ShouldAddProjectItem(string filePath)
        {
            return true;
        }
    }
}
