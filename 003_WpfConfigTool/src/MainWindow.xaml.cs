using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Xml.Serialization;
using System.Linq;
using WpfConfigTool.Model;
using System.Windows.Navigation;
using WpfConfigTool.ViewModels;
using System.ComponentModel;
using WpfConfigTool.Properties;

namespace WpfConfigTool
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : NavigationWindow
    {

        /// <summary>
        /// Constructor
        /// </summary>
        public MainWindow()
        {
            // Loads the XAML, which wires up the Closing and navigation handlers below.
            InitializeComponent();
        }

        #region Events


        /// <summary>
        /// Clean up and do any required serialization
        /// </summary>
        private void NavigationWindow_Closing(object sender, CancelEventArgs e)
        {
            // This cast is not null-checked. The handler assumes it is only wired to this
            // NavigationWindow, as the XAML does.
            NavigationWindow nw = sender as NavigationWindow;

            // Note: If I move back from these pages:
            //  PanelConfig
            //  LoopView
            //  ZoneView
            // and then try to close the window, the
            // 'CurrentSource' gets cleared. If I use
            // the page's name as a clue, I can still get there.
            
            // Check if I can't return to the Product Screen
            if (nw.CurrentSource == null &&
                nw.NavigationService.Content == null)
            {
                // If so, don't let it close
                e.Cancel = true;

                // Get out
                return;
            }
            
            // Check if the source is gone and I'm not on one of those pages
            if (nw.CurrentSource == null &&
                !nw.NavigationService.Content.ToString().Equals("WpfConfigTool.PanelConfig") &&
                !nw.NavigationService.Content.ToString().Equals("WpfConfigTool.LoopView") &&
                !nw.NavigationService.Content.ToString().Equals("WpfConfigTool.ZoneView"))
            {
                // If so, don't let it close
                e.Cancel = true;

                // Get out
                return;
            }

            // I'm not used to the Microsoft MessageBox,
            // first time seeing it.
            if (Microsoft.Windows.Controls.MessageBox.Show(
                ConfigStrings.msgAreYouSureClosing,
                ConfigStrings.msgClosingApp,
                MessageBoxButton.YesNoCancel ) ==
                    MessageBoxResult.Yes )
            {
                // Close the thing
                if( FirePanel.CurrentPanel != null )
                {
                    // HasChanged covers panel-level data only. Loop and zone edits are tracked by
                    // LoopVM and ZoneViewModel and get their own prompts further down.
                    if( FirePanel.CurrentPanel.HasChanged )
                    {
                        // Choosing No here drops the panel changes without saving and still lets
                        // the window close.
                        if( Microsoft.Windows.Controls.MessageBox.Show(
                            ConfigStrings.msgSaveChanges,
                            ConfigStrings.msgPanelConfigData,
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Question) ==
                            MessageBoxResult.Yes )
                        {
                            // Save
                            FirePanel.CurrentPanel.Save();
                        }
                        // This sets Cancel to false explicitly, so a later loop or zone prompt
                        // starts from "closing allowed" and can flip it back to true.
                        e.Cancel = false;
                    }
                    else
                    {
                        e.Cancel = false;
                    }

                    // Inputs/Outputs
                    // ..The output widget can change the input widget, which
                    // sets the HasChanged flag in the CurrentPanel, but it
                    // sets to zero-ed inputs/outputs in that same process.
                    // So it becomes important to check the Inputs/Outputs
                    // tab if it's loaded
                    if (nw.NavigationService.Content.ToString().Equals(
                        "WpfConfigTool.LoopView"))
                    {
                        // Check if it's changed
                        if (LoopVM.LoopHasChanged)
                        {
                            // This runs after the panel prompt, so its answer overrides the
                            // earlier decision. Any answer other than Yes, including Cancel, keeps
                            // the window open.
                            if (Microsoft.Windows.Controls.MessageBox.Show(
                                ConfigStrings.msgNeedsSaving
                                + Environment.NewLine +
                                ConfigStrings.msgAreYouSureClosing,
                                ConfigStrings.msgClosingApp,
                                MessageBoxButton.YesNoCancel) ==
                                MessageBoxResult.Yes)
                            {
                                // Close the tool, the user may not care about
                                // the changes
                                e.Cancel = false;
                            }
                            else
                            {
                                // Don't close
                                e.Cancel = true;
                            }
                        }
                    }

                    // Zones
                    if (nw.NavigationService.Content.ToString().Equals(
                        "WpfConfigTool.ZoneView"))
                    {
                        // Check if it's changed
                        if (ZoneViewModel.ZonesHaveChanged)
                        {
                            // This follows the same pattern as the loop prompt. A user on ZoneView
                            // with unsaved zones can still back out of closing even after
                            // confirming above.
                            if (Microsoft.Windows.Controls.MessageBox.Show(
                                ConfigStrings.msgNeedsSavingZ
                                + Environment.NewLine +
                                ConfigStrings.msgAreYouSureClosing,
                                ConfigStrings.msgClosingApp,
                                MessageBoxButton.YesNoCancel) ==
                                MessageBoxResult.Yes)
                            {
                                // Close the tool, the user may not care about
                                // the changes
                                e.Cancel = false;
                            }
                            else
                            {
                                // Don't close
                                e.Cancel = true;
                            }
                        }
                    }
                }
                else // I haven't yet loaded up a Panel
                {
                    // With no panel loaded, choosing Yes to save cancels the close. A save needs
                    // the project name and other input that this handler cannot supply.
                    if (PanelViewModel.NeedsSaving)
                    {
                        // Note: You can't just save the project. You need
                        // the name of the project and a few other things,
                        // so the window stays open for that.
                        if( Microsoft.Windows.Controls.MessageBox.Show(
                            ConfigStrings.msgSaveChanges,
                            ConfigStrings.msgPanelConfigData,
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Question) ==
                            MessageBoxResult.Yes )
                        {
                            // Stay open so the project can be saved
                            e.Cancel = true;
                        }
                        else
                        {
                            // Choosing No discards the unsaved project data and closes.
                            e.Cancel = false;
                        }
                    }
                    else
                    {
                        e.Cancel = false;
                    }
                }
            }
            else
            {
                // Don't close the thing
                e.Cancel = true;
            }
        }

        
        /// <summary>
        /// This fires repeatedly while the product page loads. Clearing the back stack here stops
        /// the user from stepping back past product selection. e.Uri is dereferenced without a null
        /// check, so a navigation by content alone would throw.
        /// </summary>
        private void NavigationWindow_NavigationProgress( object sender,
            NavigationProgressEventArgs e )
        {
            // Check if we're going to the product page
            if( e.Uri.ToString().Contains( "ProductSettings.xaml" ) )
            {
                // Check if we have a navigation service
                if(NavigationService != null)
                {
                    // Remove the back pages
                    while (NavigationService.CanGoBack)
                    {
                        // RemoveBackEntry pops the newest entry each time, and CanGoBack ends the
                        // loop once the journal is empty.
                        NavigationService.RemoveBackEntry();
                    }
                }
            }
        }
        
        


        /// <summary>
        /// This is a second pass once the content exists. The page type name is matched so that
        /// back entries added during loading are also dropped.
        /// </summary>
        private void NavigationWindow_Navigated(object sender, 
            NavigationEventArgs e)
        {
            // Check if we're going to the product page
            if (e.Content.ToString().Equals(
                "WpfConfigTool.ProductSettings") == true)
            {
                // Check if we have a navigation service
                if (NavigationService != null)
                {
                    // Remove the back pages
                    while (NavigationService.CanGoBack)
                    {
                        // This empties the back journal, just like the progress handler, after the
                        // product page has been shown.
                        NavigationService.RemoveBackEntry();
                    }
                }
            }
        }
        

        // Note:  Possible workaround for back problem on project screen.
        //  Hack prototype:
        private void NavigationWindow_Navigating( object sender, 
            NavigatingCancelEventArgs e )
        {
            // Check if we're on the product page
            NavigationWindow nw = sender as NavigationWindow;
            // The check applies only when the current page source contains "ProductSettings" and
            // the user asks to go forward. Navigations that were started in code and are not
            // journal moves pass through.
            if( nw != null &&
                nw.CurrentSource != null &&
                nw.CurrentSource.ToString().Contains("ProductSettings") &&
                e.NavigationMode == NavigationMode.Forward )
            {
                // Check if we can move forward...
                if (nw.CanGoForward)
                {
                    // Kill this
                    Microsoft.Windows.Controls.MessageBox.Show(
                        "Please select a panel to go forward!");
                    // Cancelling here blocks the forward move out of the product page. The user
                    // has to pick a panel so that the next page is reached by a fresh navigation.
                    e.Cancel = true;
                    
                }
            }

            // Check if we've got a URI...
            if (e.Uri != null)
            {
                // Convert it to a string
                String currentUri = e.Uri.ToString();

                // Check if we're going backward and that we're
                //  trying to leave the product page
                if( e.NavigationMode == NavigationMode.Back &&
                    currentUri.Contains("ProductSettings") )
                {
                    // This is a hack, but I have to loop back twice
                    //  from the project screen. I first have to get back
                    //  to the product page, THEN I have to go back
                    //  another step to get to the view I really want.
                    String lastTitle = string.Empty;
                    // Walks the back journal, discarding entries until one whose journal name ends
                    // in "Project View" is removed. RemoveBackEntry returns null once the journal
                    // is empty, so the loop also stops once no back entry remains.
                    while (lastTitle != "Project View" && NavigationService.CanGoBack)
                    {
                        // Path.GetFileName keeps only the text after the last path separator in
                        // the entry name, so a name carrying a path prefix still compares against
                        // the bare title.
                        lastTitle = Path.GetFileName(
                            NavigationService.RemoveBackEntry().Name.ToString());
                    }

                }
            }
        }

        #endregion Events

    }
}
