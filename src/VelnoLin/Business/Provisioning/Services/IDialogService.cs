/*
 * Shows error, information and question dialogs; only the question returns the user's button
 * choice.
 */
using System.Windows;

namespace VelnoLin.Business.Provisioning.Services
{
  public interface IDialogService
  {
    void ShowError(string title, string message);

    void ShowInformation(string title, string message);

    MessageBoxResult ShowQuestion(string title, string message);
  }
}
