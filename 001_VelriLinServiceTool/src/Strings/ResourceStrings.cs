/*
 * Lets XAML show localized text by writing {Strings:Name}. Each small subclass hands its own class
 * name, via nameof, to ResourceString, which looks that name up in Properties.Resources when the
 * markup is loaded. Because the key is the class name, renaming a class changes which resource it
 * reads. A new string needs a subclass named exactly like its resource entry.
 */
using System;
using System.Windows.Markup;

namespace VelriLin.ServiceTool.Strings
{
    /// <summary>
    /// Base of the {Strings:Key} markup extensions: gives the text of Key from Properties.Resources.
    /// </summary>
    public abstract class ResourceString : MarkupExtension
    {
        /// <summary>
        /// The resource name to look up; it is set once in the constructor and never changed.
        /// </summary>
        private readonly string key;

        protected ResourceString(string key)
        {
            this.key = key;
        }

        /// <summary>
        /// The lookup runs each time the markup is evaluated and uses Properties.Resources.Culture.
        /// When that is null, the ResourceManager falls back to the current UI culture. A key with
        /// no entry yields null rather than an exception.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Properties.Resources.ResourceManager.GetString(key, Properties.Resources.Culture);
        }
    }

    /// <summary>
    /// For example, {Strings:Wizard_CTUpdatePage_Info} creates this class, which passes
    /// "Wizard_CTUpdatePage_Info" as its key, so the page shows the resource entry of that name.
    /// </summary>
    public class Wizard_CTUpdatePage_Info : ResourceString { public Wizard_CTUpdatePage_Info() : base(nameof(Wizard_CTUpdatePage_Info)) { } }

    public class Ct_Update_Table_Heading : ResourceString { public Ct_Update_Table_Heading() : base(nameof(Ct_Update_Table_Heading)) { } }

    public class UpdateWizard_Button_Weiter : ResourceString { public UpdateWizard_Button_Weiter() : base(nameof(UpdateWizard_Button_Weiter)) { } }

    public class UpdateWizard_Info_HPAMigration : ResourceString { public UpdateWizard_Info_HPAMigration() : base(nameof(UpdateWizard_Info_HPAMigration)) { } }

    public class UpdateWizard_Info_HPAMigration_Content_Text : ResourceString { public UpdateWizard_Info_HPAMigration_Content_Text() : base(nameof(UpdateWizard_Info_HPAMigration_Content_Text)) { } }

    public class UpdateWizard_Info_HPAMigration_Content_Bold : ResourceString { public UpdateWizard_Info_HPAMigration_Content_Bold() : base(nameof(UpdateWizard_Info_HPAMigration_Content_Bold)) { } }

    public class UpdateWizard_Info_HPAMigration_Content_Link : ResourceString { public UpdateWizard_Info_HPAMigration_Content_Link() : base(nameof(UpdateWizard_Info_HPAMigration_Content_Link)) { } }

    public class Loaders_AnnouncementHelplines : ResourceString { public Loaders_AnnouncementHelplines() : base(nameof(Loaders_AnnouncementHelplines)) { } }

    public class Loaders_AnnouncementHelplines_ContactTI : ResourceString { public Loaders_AnnouncementHelplines_ContactTI() : base(nameof(Loaders_AnnouncementHelplines_ContactTI)) { } }

    public class LandingPage_Page_HelplineAvailable : ResourceString { public LandingPage_Page_HelplineAvailable() : base(nameof(LandingPage_Page_HelplineAvailable)) { } }

    public class MainPage_Setup_HPAHelp_Link : ResourceString { public MainPage_Setup_HPAHelp_Link() : base(nameof(MainPage_Setup_HPAHelp_Link)) { } }

    public class UpdateWizard_Button_Exit : ResourceString { public UpdateWizard_Button_Exit() : base(nameof(UpdateWizard_Button_Exit)) { } }

    public class UpdateWizard_Text_SPRAgreement : ResourceString { public UpdateWizard_Text_SPRAgreement() : base(nameof(UpdateWizard_Text_SPRAgreement)) { } }

    public class UpdateWizard_Main_Text : ResourceString { public UpdateWizard_Main_Text() : base(nameof(UpdateWizard_Main_Text)) { } }

    public class UpdateWizard_Main_Text_Link : ResourceString { public UpdateWizard_Main_Text_Link() : base(nameof(UpdateWizard_Main_Text_Link)) { } }

    public class UpdateWizard_Main_Text_Link2 : ResourceString { public UpdateWizard_Main_Text_Link2() : base(nameof(UpdateWizard_Main_Text_Link2)) { } }

    public class UpdateWizard_Main_Text_Link3 : ResourceString { public UpdateWizard_Main_Text_Link3() : base(nameof(UpdateWizard_Main_Text_Link3)) { } }

    public class UpdateWizard_Main_Last_Text : ResourceString { public UpdateWizard_Main_Last_Text() : base(nameof(UpdateWizard_Main_Last_Text)) { } }

    /// <summary>
    /// Each subclass needs this parameterless constructor, since the markup form gives no
    /// arguments; the key comes only from the class name.
    /// </summary>
    public class Wizard_Content_Button_next : ResourceString { public Wizard_Content_Button_next() : base(nameof(Wizard_Content_Button_next)) { } }
}
