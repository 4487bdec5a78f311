using Lorvolin.FaceMatching.Pages;
using Xunit;

namespace FaceMatching.Tests
{
    /// <summary>
    /// The paging of the V6.1 face search: result batches are cut into display pages of 256, a
    /// page may take rows of two batches, and the next request narrows the period.
    /// </summary>
    public class PageControlManageTests
    {
        private const string Start = "2026/01/01 00:00:00";
        private const string End = "2026/01/02 00:00:00";

        [Fact]
        public void BatchesAreCutIntoDisplayPagesAndTheNextRequestContinuesBeforeTheBatch()
        {
            var pages = new PageControlManage(Start, End, false);
            pages.AddPageContItem(300, 256, "2026/01/01 12:00:00", End, false);

            Assert.Equal(300, pages.TotalCount);
            Assert.Equal(2, pages.ContList[0].PageCount);
            Assert.Equal(256, pages.DispPageList[0].DispDataSumCount);
            Assert.Equal(44, pages.DispPageList[1].DispDataSumCount);
            Assert.True(pages.NextButtonEnable);

            // the second display page is the batch's second page, asked with the same search
            Assert.True(pages.MoveDispNext());
            Assert.Equal(2, pages.CurDispPageNum);
            Assert.Equal(2, pages.ReqPageNumber);
            Assert.True(pages.UseBeforeSearchInfoId);

            // it is short, so the rest comes from a new search up to the batch's start
            Assert.True(pages.IsNeedNextReq());
            Assert.False(pages.UseBeforeSearchInfoId);
            Assert.Equal(Start, pages.ReplaceStartDttm);
            Assert.Equal("2026/01/01 12:00:00", pages.ReplaceEndDttm);

            // the last batch reaches the period's start: it tops up page 2 and no page 3 follows
            pages.AddPageContItem(100, 256, Start, "2026/01/01 12:00:00", true);
            Assert.Equal(2, pages.DispPageList[2].DispPageNum);
            Assert.Equal(144, pages.DispPageList[2].DispDataSumCount);
            Assert.Equal(400, pages.TotalCount);
            Assert.False(pages.MoveDispNext());
        }

        [Fact]
        public void EmptyBatchAsksAgainUntilTheWholePeriodIsDone()
        {
            var pages = new PageControlManage(Start, End, false);
            pages.AddPageContItem(0, 256, "2026/01/01 18:00:00", End, false);

            Assert.True(pages.IsNeedNextReq());
            Assert.Equal(1, pages.ReqPageNumber);
            Assert.Equal(Start, pages.ReplaceStartDttm);
            Assert.Equal("2026/01/01 18:00:00", pages.ReplaceEndDttm);

            pages.AddPageContItem(0, 256, Start, "2026/01/01 18:00:00", true);
            Assert.True(pages.fTotalCompleted);
            Assert.False(pages.IsNeedNextReq());
            Assert.False(pages.MoveDispNext());
        }
    }
}
