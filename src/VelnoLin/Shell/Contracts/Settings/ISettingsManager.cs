/*
 * Owns the settings sections. Each is created under a key with names, an order hint and an icon
 * given either as an address or as a ready image, then found again by key.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;


namespace VelnoLin.Shell.Contracts.Settings
{
    public interface ISettingsManager
    {        
        ReadOnlyCollection<ISection> Sections { get; }

        ISection CreateSection(string key, 
            string displayName,
            string title,
            Uri iconUri,            
            int orderHint);

        ISection CreateSection(string key, 
            string displayName,
            string title,
            ImageSource icon,
            int orderHint);

        ISection GetSection(string key);
        event EventHandler<SectionEventArgs> SectionRegistered;
    }
}
