/*
 * Prints a one-page table of password labels and passwords through the WPF print dialog.
 * PrintWithPrintDialog checks the content, asks the user for a printer, and builds a FixedDocument
 * sized to that printer's printable area. It then places a single FixedPage in the document,
 * holding the stacked panel built by CreatePasswordPanelLayout. That panel stacks a header, a
 * description, a two-column grid of label and password rows, and a footer, so every line goes onto
 * that one page.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

namespace VelnoLin.Presentation.Provisioning.Printing
{
    /// <summary>
    /// Provides a base print mechanism for printing table of passwords.
    /// </summary>
    public abstract class PasswordPrinter
    {
        /// <summary>
        /// Prints the given <paramref name="documentContent"/> with title <paramref name="documentTitle"/>.
        /// </summary>
        /// <param name="documentTitle">The document title.</param>
        /// <param name="documentContent">The document content.</param>
        /// <returns><see langword="true"/> if the document is printed; otherwise <see langword="false"/>.</returns>
        public static bool PrintWithPrintDialog(string documentTitle, PasswordDocumentContent documentContent)
        {
            // The checks run before the dialog opens, so null content, null lines or an empty line
            // list throw without the user ever seeing a print dialog.
            if (documentContent == null)
                throw new ArgumentNullException(nameof(documentContent));
            if (documentContent.PasswordLines == null)
                throw new ArgumentNullException("documentContent.PasswordLines");
            if (!documentContent.PasswordLines.Any())
                throw new ArgumentException("At least one password line is required for printing.");

            // The user may type a page range, but the document built below only ever has one page.
            var dialog = new PrintDialog
            {
                PageRangeSelection = PageRangeSelection.AllPages,
                UserPageRangeEnabled = true
            };

            // ShowDialog returns a nullable bool, so a cancelled dialog (false) and a null result
            // both return false without printing.
            if (dialog.ShowDialog() != true)
                return false;

            var document = new FixedDocument();
            // The page takes the selected printer's printable area, so this must run after the
            // dialog has closed with a printer chosen.
            var size = new Size(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight);
            document.DocumentPaginator.PageSize = size;

            var fixedPage = new FixedPage();
            fixedPage.Width = size.Width;
            fixedPage.Height = size.Height;
            fixedPage.Margin = new Thickness(40, 40, 40, 40);

            var panel = CreatePasswordPanelLayout(documentContent);
            // Subtracting 80 removes the 40-unit margin on each side; a printable width of 816
            // gives a panel width of 736.
            panel.Width = size.Width - 80;
            panel.Height = size.Height - 80;

            fixedPage.Children.Add(panel);

            // The page is never shown on screen, so this layout pass gives its elements their
            // sizes and positions before the paginator renders them.
            fixedPage.Measure(size);
            fixedPage.Arrange(new Rect(new Point(), size));
            fixedPage.UpdateLayout();

            // PageContent accepts its FixedPage through the IAddChild interface rather than a
            // typed property.
            var pageContent = new PageContent();
            ((IAddChild)pageContent).AddChild(fixedPage);
            document.Pages.Add(pageContent);

            dialog.PrintDocument(document.DocumentPaginator, documentTitle);
            return true;
        }

        /// <summary>
        /// The argument is cast to PasswordDocumentContent wherever it is used, so any other type
        /// throws an InvalidCastException.
        /// </summary>
        private static Panel CreatePasswordPanelLayout(object documentContent)
        {
            #region PasswordTable

            var passwordTableHeaderRow = new Grid
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Margin = new Thickness(20, 0, 0, 20)
            };
            // Column 0 sizes to the widest label, and column 1 takes the remaining width for
            // passwords.
            passwordTableHeaderRow.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = System.Windows.GridLength.Auto
            });
            passwordTableHeaderRow.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star)
            });

            // The grid is new, so rowNumber is 0 and each line's row equals its index.
            int rowNumber = passwordTableHeaderRow.RowDefinitions.Count;

            // Select pairs each line with its zero-based index, so the third line lands in row 2.
            foreach (var line in ((PasswordDocumentContent)documentContent).PasswordLines.Select((line, index) => new { Index = index, Line = line }))
            {
                // A row definition is added before the text blocks are placed in it, so each line
                // has its own row.
                passwordTableHeaderRow.RowDefinitions.Add(new RowDefinition());
                // Labels wrap at a 300-unit maximum width, so a long label stays within its column
                // instead of widening it.
                var usernameTextBlock = new TextBlock
                {
                    Margin = new Thickness(0, 5, 10, 0),
                    MaxWidth = 300,
                    FontSize = 14,
                    TextWrapping = TextWrapping.Wrap,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    FontWeight = System.Windows.FontWeights.Bold,
                    Text = line.Line.PasswordLabel
                };

                Grid.SetRow(usernameTextBlock, rowNumber + line.Index);
                passwordTableHeaderRow.Children.Add(usernameTextBlock);

                var passwordTextBlock = new TextBlock
                {
                    Margin = new Thickness(0, 5, 10, 0),
                    FontSize = 14,
                    FontWeight = System.Windows.FontWeights.Medium,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Text = line.Line.Password
                };

                Grid.SetRow(passwordTextBlock, rowNumber + line.Index);
                Grid.SetColumn(passwordTextBlock, 1);
                passwordTableHeaderRow.Children.Add(passwordTextBlock);
            }
            #endregion

            var headerTextBlock = new TextBlock
            {
                Text = ((PasswordDocumentContent)documentContent).HeaderText,
                FontSize = 20,
                FontWeight = System.Windows.FontWeights.Bold,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Margin = new Thickness(0, 0, 0, 15)
            };

            var descriptionPanel = new TextBlock
            {
                Margin = new Thickness(0, 15, 0, 15),
                FontSize = 16,
                FontWeight = System.Windows.FontWeights.Bold,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Text = ((PasswordDocumentContent)documentContent).DescriptionText
            };

            var footerTextBlock = new TextBlock()
            {
                Margin = new Thickness(0, 15, 0, 0),
                FontSize = 20,
                FontWeight = System.Windows.FontWeights.Bold,
                TextWrapping = TextWrapping.Wrap,
                VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Text = ((PasswordDocumentContent)documentContent).FooterText
            };

            // The order in which children are added sets the printed order: header, description,
            // table, then footer.
            var panel = new StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Vertical
            };

            panel.Children.Add(headerTextBlock);
            panel.Children.Add(descriptionPanel);
            panel.Children.Add(passwordTableHeaderRow);
            panel.Children.Add(footerTextBlock);
            return panel;
        }
    }
}
