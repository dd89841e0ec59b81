using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Reporting;
using Evvovik.Sidexis.Presentation.Common.Reporting.FlowDocumentElements;

namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    /// <summary>
    /// Paginator which splits a ReportDocument into print-able pages.
    /// </summary>
    internal sealed class ReportPaginator : DocumentPaginator
    {
        /// <summary>
        /// Layout of a single Page instance.
        /// </summary>
        private Grid _visual;

        /// <summary>
        /// Current Header visual.
        /// </summary>
        private FrameworkElement _header;
        /// <summary>
        /// Current Content visual.
        /// </summary>
        private FrameworkElement _content;
        /// <summary>
        /// Current Footer visual.
        /// </summary>
        private FrameworkElement _footer;

        /// <summary>
        /// Defines the height of the Footer Visual.
        /// </summary>
        private RowDefinition _footerRowDefinition;
        /// <summary>
        /// Defines the height of the Header Visual.
        /// </summary>
        private RowDefinition _headerRowDefinition;

        /// <summary>
        /// Currently assigned pagesize.
        /// </summary>
        private Size _pageSize;

        /// <summary>
        /// Scaling strategy of this paginator.
        /// </summary>
        private readonly ReportScaling _scalingStrategy;
        /// <summary>
        /// ReportDocument instance this paginator belongs to.
        /// </summary>	
        private readonly ReportDocument _reportDocument;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="reportDocument">ReportDocument instance.</param>
        /// <param name="scalingStrategy"></param>
        public ReportPaginator(ReportDocument reportDocument, ReportScaling scalingStrategy)
        {
            // BuildVisual reads both the document and the scaling strategy, so both fields must be
            // assigned before it runs.
            _reportDocument = reportDocument;
            _scalingStrategy = scalingStrategy;
            BuildVisual();
        }

        public override bool IsPageCountValid
        {
            get
            {
                // The page count is fixed at one, so it is always valid before any layout has run.
                return true;
            }
        }

        public override int PageCount
        {
            get
            {
                // Every report is rendered as exactly one page, whatever the size of its content.
                return 1;
            }
        }

        /// <summary>
        /// Determines the available Pagesize.
        /// </summary>
        public override Size PageSize
        {
            get
            {
                return _pageSize;
            }
            set
            {
                // Determine whether reserved space exceeds the page size
                Size reservedSpace = GetReservedPageSpace(value);

                // Header and footer heights are scaled for the candidate size, so a document can
                // fit one size and not another. Example: padding 20 on each side, header 80 and
                // footer 40 reserve 40 x 160, so a page 150 high throws.
                if (value.Width < reservedSpace.Width || value.Height < reservedSpace.Height)
                {
                    // throw new user exception to suggest the user to choose a different layout
                    throw new ReportPageTooSmallException();
                }
                else
                {
                    // The size is stored only when the check passes. If the setter throws, the
                    // previous size stays.
                    _pageSize = value;
                }
            }
        }

        public override IDocumentPaginatorSource Source
        {
            get { return _reportDocument; }
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            // pageNumber is not used. Every call lays out and returns the same shared grid, so an
            // earlier DocumentPage shows the latest layout.
            return BuildPage();
        }

        /// <summary>
        /// This method performs the physical layout of the page (measure, arrange, update, 
        /// and remeasure)
        /// </summary>
        /// <returns></returns>
        private DocumentPage BuildPage()
        {
            // Paginator is invalidated as soon at the pagesize has changed
            UpdatePageOrientation();

            // Must follow UpdatePageOrientation, because the view-model settings, row heights and
            // content font scale all read the PageSize it chose.
            RefreshDataContext(1);
            
            // Need to manually measure the visual, since we render with Visual class
            _visual.Measure(PageSize);
            _visual.Arrange(new Rect(new Point(0, 0), PageSize));
            // The grid is not hosted in a window, so no layout pass runs unless measure, arrange
            // and update are called here.
            _visual.UpdateLayout();
            // Create box for paginator
            Rect pageBox = new Rect(new Point(0, 0), PageSize);
            return new DocumentPage(_visual, PageSize, pageBox, pageBox);
        }

        /// <summary>
        /// Performs complete construction of visual.
        /// </summary>
        private void BuildVisual()
        {
            // At this point HeaderFooterData may not have been assigned yet, as in ReportService.
            // RefreshDataContext repeats this call for every page.
            RefreshHeaderFontSizes();

            _visual = new Grid { Style = _reportDocument.Style };

            // Both are kept as fields because RefreshDataContext sets their heights for each page.
            // Until then they have the RowDefinition default height of 1*.
            _headerRowDefinition = new RowDefinition();
            _footerRowDefinition = new RowDefinition();

            // Build page layout
            //
            // Pagepadding top | Pageoffset[Rows]
            // ---------------------------------------------------------------------
            //  Pagepadding left                       Pagepadding right
            // ---------------------------------------------------------------------
            // Pagepadding left | Pageoffset[Columns]
            // ---------
            // Rows:
            _visual.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(_reportDocument.PagePadding.Top + _reportDocument.PageOffset.Y) });
            // The Grid.SetRow indices below depend on this order: 0 is top padding plus offset, 1
            // is the header, 2 is the content (star), 3 is the footer and 4 is bottom padding.
            // Example: top padding 20 and PageOffset.Y 5 give a first row of 25.
            _visual.RowDefinitions.Add(_headerRowDefinition);
            _visual.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            _visual.RowDefinitions.Add(_footerRowDefinition);
            _visual.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(_reportDocument.PagePadding.Bottom) });
            // Columns:
            _visual.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(_reportDocument.PagePadding.Left + _reportDocument.PageOffset.X) });
            // Offsets only widen the top row and left column. The grid size is fixed to the page,
            // so the offsets shift the content and shrink the star area.
            _visual.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            _visual.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(_reportDocument.PagePadding.Right) });

            // Create and add header
            _header = CreateHeaderVisual();
            Grid.SetRow(_header, 1);
            Grid.SetColumn(_header, 1);

            // Add content
            _content = _reportDocument.Content;
            // The document's own Content element is placed in the grid, not a copy. WPF allows an
            // element only one parent panel.
            Grid.SetRow(_content, 2);
            Grid.SetColumn(_content, 1);

            // Create and add footer
            _footer = CreateFooterVisual();
            Grid.SetRow(_footer, 3);
            Grid.SetColumn(_footer, 1);

            // Add visuals
            _visual.Children.Add(_header);
            _visual.Children.Add(_content);
            _visual.Children.Add(_footer);
        }

        private void RefreshHeaderFontSizes()
        {
            // This is an as-cast, so null or any other data type leaves the header font sizes at
            // their previous values.
            var headerFooterInfo = _reportDocument.HeaderFooterData as DefaultHeaderFooterInfo;
            if (headerFooterInfo == null)
            {
                return;
            }

            // Set dynamic header values
            _reportDocument.Header.FontSizeSiteInfoRow0 = headerFooterInfo.Practice.FontSizeRow0;
            _reportDocument.Header.FontSizeSiteInfoRow1 = headerFooterInfo.Practice.FontSizeRow1;
            _reportDocument.Header.FontSizeSiteInfoRow2 = headerFooterInfo.Practice.FontSizeRow2;
            _reportDocument.Header.FontSizeSiteInfoRow3 = headerFooterInfo.Practice.FontSizeRow3;
        }

        /// <summary>
        /// Sets the data context for this page.
        /// </summary>
        /// <param name="pageNumber"> </param>
        private void RefreshDataContext(int pageNumber)
        {
            RefreshHeaderFontSizes();
            var headerViewModel = CreateHeaderFooterViewModel(_reportDocument.Header, pageNumber);
            var footerViewModel = CreateHeaderFooterViewModel(_reportDocument.Footer, pageNumber);
            
            _header.DataContext = headerViewModel;
            _footer.DataContext = footerViewModel;

            // The row height is zero when header and footer are disabled. Otherwise it is the
            // scaled height for the current PageSize.
            _headerRowDefinition.Height = new GridLength(_reportDocument.DisableHeaderFooter ? 0 : headerViewModel.Settings.Height);
            _footerRowDefinition.Height = new GridLength(_reportDocument.DisableHeaderFooter ? 0 : footerViewModel.Settings.Height);

            // The grid is fixed to the page size, so the star content row gets whatever space the
            // padding, header and footer rows leave.
            _visual.Width = PageSize.Width;
            _visual.Height = PageSize.Height;

            // This resets the content context for the final page size. In Auto mode
            // UpdatePageOrientation left it set for the landscape trial size.
            SetContentContext(PageSize);

            ReportHelper.FlushPendingBindingOperations();
        }

        /// <summary>
        /// Updates the paginators page orientation.
        /// </summary>
        private void UpdatePageOrientation()
        {
            // Calculate page size in both orientation
            var portraitPageSize = new Size(Math.Min(PageSize.Width, PageSize.Height), Math.Max(PageSize.Width, PageSize.Height));
            // Portrait puts the shorter side as width. Example: 1122 x 793 gives portrait 793 x
            // 1122 and landscape 1122 x 793.
            var landscapePageSize = new Size(portraitPageSize.Height, portraitPageSize.Width);

            // Determine page orientation

            switch (_reportDocument.LayoutFormat)
            {
                case ReportLayoutFormats.Auto:
                    var portraitContentSize = PageSizeToContentSize(portraitPageSize);
                    var landscapeContentSize = PageSizeToContentSize(landscapePageSize);

                    var portraitContent = _reportDocument.Content;
                    // Each trial measure runs with a context for the same size, so the font scale
                    // and layout format match that candidate.
                    SetContentContext(portraitContentSize);
                    portraitContent.Measure(portraitContentSize);
                    var portraitContentDesiredSize = portraitContent.DesiredSize;

                    SetContentContext(landscapeContentSize);
                    portraitContent.Measure(landscapeContentSize);
                    var landscapeContentDesiredSize = portraitContent.DesiredSize;


                    // Portrait is chosen only when the content's desired area under portrait is
                    // strictly larger, and ties go to landscape. Example: 700 x 900 = 630000
                    // against 1000 x 600 = 600000 selects portrait. The assignment runs the setter
                    // check and can throw.
                    PageSize = portraitContentDesiredSize.Width * portraitContentDesiredSize.Height > landscapeContentDesiredSize.Width * landscapeContentDesiredSize.Height
                        ? portraitPageSize
                        : landscapePageSize;
                    break;
                case ReportLayoutFormats.Portrait:
                    PageSize = portraitPageSize;
                    break;
                case ReportLayoutFormats.Landscape:
                // Any value other than Auto or Portrait falls through to landscape.
                default:
                    PageSize = landscapePageSize;
                    break;
            }
        }

        /// <summary>
        /// Sets the actual layoutFormat and fontSize to the report content.
        /// </summary>
        /// <param name="pageSize"></param>
        private void SetContentContext(Size pageSize)
        {
            var info = new ReportContentData
            {
                Context = _reportDocument.DataContext,
                LayoutInfo = new ReportLayoutInfoData
                {
                    ActualLayoutFormat = pageSize.Width > pageSize.Height ? ReportLayoutFormats.Landscape : ReportLayoutFormats.Portrait,
                    FontSize = _reportDocument.FontSize * _scalingStrategy.GetScale(pageSize)
                }
            };

            _reportDocument.Content.DataContext = info;
        }

        /// <summary>
        /// Calculates the available Content size by using the given PageSize and all Margins and Paddings.
        /// </summary>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        private Size PageSizeToContentSize(Size pageSize)
        {
            // If the reserved space exceeds a page dimension, the difference is negative and the
            // Size constructor throws ArgumentException.
            var reservedSpace = GetReservedPageSpace(pageSize);

            // Take over available page space
            return new Size(pageSize.Width - reservedSpace.Width, pageSize.Height - reservedSpace.Height);
        }

        /// <summary>
        /// Gets all reserved space using Paddings and Margins of Page and Paddings and Margins of 
        /// Headers/Footers, when using them.
        /// </summary>
        /// <param name="desiredPageSize"></param>
        /// <returns></returns>
        private Size GetReservedPageSpace(Size desiredPageSize)
        {
            var pagePadding = _reportDocument.PagePadding;

            double headerHeight = _reportDocument.DisableHeaderFooter ? 0 : _scalingStrategy.Scale(_reportDocument.Header, desiredPageSize).Height;
            double footerHeight = _reportDocument.DisableHeaderFooter ? 0 : _scalingStrategy.Scale(_reportDocument.Footer, desiredPageSize).Height;

            return new Size(pagePadding.Left + pagePadding.Right, pagePadding.Top + pagePadding.Bottom + headerHeight + footerHeight);
        }

        /// <summary>
        /// Generates visual for report header element.
        /// </summary>
        /// <returns></returns>
        private FrameworkElement CreateHeaderVisual()
        {
            var content = _reportDocument.Header;
            // Every call creates a new control. A null CreateInstance throws
            // NullReferenceException.
            return content.CreateInstance();
        }

        /// <summary>
        /// Generates visual for report footer element.
        /// </summary>
        /// <returns></returns>
        private FrameworkElement CreateFooterVisual()
        {
            var content = _reportDocument.Footer;
            return content.CreateInstance();
        }

        /// <summary>
        /// Generate headverfooterViewModel with header- and footer-settings (size and font sizes).
        /// </summary>
        /// <param name="info"></param>
        /// <param name="pageNumber"></param>
        /// <returns></returns>
        private HeaderFooterViewModel CreateHeaderFooterViewModel(HeaderFooterBase info, int pageNumber)
        {
            // Data is null when HeaderFooterData is not a DefaultHeaderFooterInfo. Settings are
            // scaled for the current PageSize, so this must run after the orientation is fixed.
            var viewModel = new HeaderFooterViewModel
            {
                Data = _reportDocument.HeaderFooterData as DefaultHeaderFooterInfo,
                Settings = _scalingStrategy.Scale(info, PageSize),
                PageNumber = pageNumber,
                PageCount = PageCount
            };

            return viewModel;
        }
    }
}
