/*
 * Works through a copy of the session's targets one at a time: it opens each target's URL in the
 * embedded browser, reads page elements into a Lead, and adds the lead to Result or drops the
 * target. Each target is removed from Session.Targets as it is handled, whether stored, not found,
 * missing its user link or a duplicate, so the saved session keeps only targets not yet handled.
 * The local step is reassigned before each stage so the single catch block can report where a
 * failure happened. Session.IsProcessing is checked at several awaits, so a stop ends the run
 * without the completion block. After the loop it stops the process, saves, waits for pending
 * results and shows a completion message.
 */
#region

using Mapster;
using Newtonsoft.Json;
using Sunny.UI;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using WebView2.DevTools.Dom;
using static Module1;

#endregion

namespace Obsalin;

public partial class FrmDotpropertyComMy : FrmWithCallBack
{
    /// <summary>
    /// Because this is async void, callers cannot await it or catch its errors. Any exception ends
    /// the whole run, not just the current target, and is logged by the catch below.
    /// </summary>
    public async void StartScrape()
    {
        var step = 0;
        // LastProcess is set here at the start and set again after the loop finishes.
        Session.LastProcess = SERT("", 383766641);
        var lastUrl = string.Empty;
        try
        {
            step = 1;
            var index = 0;
            // The total is read before the copy is taken, so the progress maximum matches the
            // number of iterations. Invoke runs the progress bar update on the UI thread.
            var total = Session.Targets.Count;
            Invoke(new Action(() => { Progres.Value = 0; Progres.Maximum = total; }));
            step = 2;
            // The loop body calls RemoveAll on Session.Targets. Changing a List during a foreach
            // breaks its enumerator, so the loop iterates this copy instead.
            var targets = Session.Targets.ToList();
            foreach (var target in targets)
            {
                // Returning here skips the completion block entirely, so no StopProcess call and
                // no final save come from this method.
                if (!Session.IsProcessing) return;
                step = 3;
                var lead = target.Adapt<Lead>();
                // The index is 1-based for the log. For example, the third of ten targets is
                // logged as 3 and 10.
                index += 1;
                lastUrl = lead.Url;
                AddLog(string.Format(SERT("鱔鱡鱗鱋鱋鱛鱗鱁鱃鱈鱈鱛鱊鱄鱇鱈鱉鱽鰶鰳鰟鰖鰯鰱鰩鱈鰶鰳鰶鰲鱛鰧鰴鰶鰷鱾鱶鱷", 2103242389), CT.Current.GetDetail, index, total, lead.Name),
                    SERT("鱩鱎鱆鱏", 1552718880), true);
                // Navigation is given a 30000 ms timeout, and the extra 500 ms delay gives the
                // page time to render before elements are queried.
                await Browser.NavigateAndWaitAsync(lead.Url, 30000);
                await Task.Delay(500);
                if (!Session.IsProcessing) return;
                step = 5;
                // If this element is found, the listing is treated as missing, and the target is
                // dropped without producing a lead.
                var notFoundElement = await Driver.FindElementSafe(SERT("ꞟꞟꟘꞁ\uA7EBꟄꟕꟈꟄꞘꞙꞍꞗ\uA7E0ꟑꟗꟕꞐꟾ\uA7DFꟄꞐꟶ\uA7DFꟅ\uA7DE꟔ꞗ\uA7ED", 1918937008), true);
                if (notFoundElement is not null)
                {
                    AddLog(string.Format(SERT("略栋桪桅桔栱栢栵核桌桚根桋桓档桂唩啾喱哶唙啇啎啯啷啱問喤啲啸启叕店哱唍啉唧啰啺啕啷呁啨啖呠啣呧呵咚" +
                            "吴叄呖呭呢呧呉咄呾咟咄呴呣呶呕咿吸吼呂呬", 1939802174),
                            step,
                            lead.Url,
                            CT.Current.DetailDataNotFound),
                        SERT("ᗆᗰᗣᗿ", 1990530449),
                        true);
                    // RemoveAll matches by Url, so every session target with the same Url goes.
                    // The copy being iterated still visits any such repeats.
                    Session.Targets.RemoveAll(x => x.Url == lead.Url);
                }
                else
                {
                    step = 6;
                    // extId starts empty, so when the link element is absent the code falls into
                    // the no-user branch at step 8.
                    var extId = string.Empty;
                    var linkElement = await Driver.FindElementSafe(SERT("ᣋᣋᢅᢿᢇᢋᢊᢐᢅᢍᢊᢗᣌᢤᢌᢖᢁᢂᣈᣃᢅᢃᢁᢊᢇᢝᣃᣍᢹ", 1564612836), true);
                    if (linkElement is not null)
                    {
                        await linkElement.ScrollIntoViewIfNeededAsync();
                        extId = await linkElement.EvaluateFunctionAsync<string>(SERT("ʫʸʥʦʸʫʶʱʶʶʫʪʌʫʠʬˤʥ\u02F0˥ʬˍ˕˕˫˙˒˜˗˶˖ʣˑˈˏˌ˖˼˧", 1517727900), linkElement);
                        // The attribute value is split and only the last segment is kept.
                        // GetBetween then narrows that segment to the ID stored on the lead.
                        extId = extId.Split(SERT("߲ߴ߶߽߰ߪ\u07BC", 1411057555), StringSplitOptions.None).LastOrDefault();
                        extId = StringHelper.GetBetween(extId, SERT("凇", 1250382312), SERT("ꬰ", 1505274655));
                        lead.ExtId = extId;
                    }

                    step = 8;
                    if (string.IsNullOrEmpty(extId))
                    {
                        AddLog(string.Format(SERT("橺欴欐欗欃欘歞歚歃歎歊歐欄歉歋欈叅叙吔吞名吣古吣叏歄歇歿歌欘歙欕歖歾", 2070678509), step, lead.Url, CT.Current.LinkToUserNotFound),
                            SERT("縩縞縞縃縞", 1713405548), true);
                        Session.Targets.RemoveAll(x => x.Url == lead.Url);
                    }
                    else
                    {
                        step = 9;
                        // Unlike the other lookups, this one waits for a visible element instead
                        // of checking once.
                        var addressElement = await Driver.WaitForXPathAsync(SERT("ᣌᣌᢇᢀᢌᢍᢄᢐᢍᢃᢊᢗᣘᢞᢌᢖᢁᢂᣈᣃᢅᢃᢁᢊᢇᢝᣃᣍᢹ", 1760144638), new WaitForSelectorOptions { Visible = true });
                        if (addressElement is not null)
                        {
                            await addressElement.ScrollIntoViewIfNeededAsync();
                            var address = await addressElement.EvaluateFunctionAsync<string>(SERT("ʽ˸˥˦˸ʽ˶ʱʶʶʽʪʌʽʠʬ", 756810456), addressElement);
                            // The number of commas chooses how the address is parsed. Two commas
                            // fill Address, State and City, one comma fills City and State, and
                            // none puts the whole text in State. With three or more commas, all
                            // three fields stay unset.
                            var commaCount = 0;
                            foreach (var c in address.ToCharArray())
                            {
                                if (c == ',') commaCount += 1;
                            }

                            if (commaCount == 2)
                            {
                                lead.Address = address.Split(SERT("鍶", 2056557402), StringSplitOptions.None).LastOrDefault().Trim();
                                lead.State = address.Split(SERT("쟤", 1334757320), StringSplitOptions.None).FirstOrDefault().Trim();
                                lead.City = StringHelper.GetBetween(address, SERT("끿끳", 332050515), SERT("儦", 1688752394)).Trim();
                            }

                            if (commaCount == 1)
                            {
                                lead.City = address.Split(SERT("囷", 50812635), StringSplitOptions.None).LastOrDefault().Trim();
                                lead.State = address.Split(SERT("竱", 645561053), StringSplitOptions.None).FirstOrDefault().Trim();
                            }

                            if (commaCount == 0) lead.State = address;
                        }

                        // Country is a fixed value and Category comes from the session, so neither
                        // depends on the page.
                        lead.Country = SERT("", 1543295416);
                        lead.Category = Session.Category;

                        //获取照片
                        var photoElement = await Driver.FindElementSafe(SERT("\uF6E9\uECAB\uEC65\uEC44\uEC4F\uECF8\uEC51\uED12\uED9A\uECF0\uED9C\uECA5\uED9A\uED93\uED94\uED95\uECAE\uED9F\uED9C\uED96\uED96\uECA0\uED85\uED9C\uED96\uEC61\uED94\uECAB\uED94\uED95\uED9C\uED94\uECBB\uECA8\uECA5\uED86\uED94\uED58", 343338330),
                            true);
                        if (photoElement is not null)
                        {
                            lead.Photo = await photoElement.EvaluateFunctionAsync<string>(SERT("ʫʸʥʦʸʫʶʱʶʶʫʪʌʫʠʬ˦˝\u02F0˥ʮʰ˟˥ˌˎ˞ˉˡˉ˨˧˩ˠ˕ˬʯˏ˒ˑ˓ˠˤ", 775371820), photoElement);
                        }

                        step = 10;
                        var nameElement = await Driver.FindElementSafe(SERT("⟷⛪❤♱♥⏶⚄⛁❴☻♥␱⚄⚇❵⚛♻☸⚒♖⚏␯⚋⚤♺⚈⚃♴♧", 749419160), true);
                        if (nameElement is not null)
                        {
                            // A blank name after the replacement and Trim falls back to a fixed
                            // placeholder, so Name is never left empty when this element exists.
                            var name = await nameElement.EvaluateFunctionAsync<string>(SERT("⺇⻂⻟⻜⻂⺇⻌⺋⺌⺌⺇⺐⺶⺇\u2E9A⺖", 1662267106), nameElement
                            );
                            name = name.Replace(SERT("", 993845014)
                                    ,
                                    "")
                                .Trim();
                            if (!string.IsNullOrEmpty(name)) lead.Name = name;
                            if (string.IsNullOrEmpty(name)) lead.Name = SERT("\u2436␙␘␙␎␚␘␂␄", 1823024247);
                        }

                        // Only when the main name element is missing does the code try a second
                        // element. If that one is missing too, a fixed value is used.
                        if (nameElement is null)
                        {
                            var altNameElement = await Driver.FindElementSafe(SERT(
                                "ꯉꯉꮂꮏꮐꮽꮦꮅꮊꮇꮕꮕꯛꯁꮇꮁꮃꮈꮒꯋꮅꮉꮋꮖꮇꮈꮟꯋꮈꮇꮋꮃꯁꮻꯉꯉꮕꮒꮔꮉꮈꮁ", 1038986214),
                                true);
                            if (altNameElement is not null)
                            {
                                lead.Name = await altNameElement.EvaluateFunctionAsync<string>(SERT(
                                    "ﷇﷂ﷟﷜ﷂﷇ﷌﷋﷌﷌ﷇ﷐ﷶﷇ﷠﷖﷦﷧\uF8E6\uF8FB\uF8FE\uF8E6\uF8F6\uF8FD\uF8FE\uF8F1\uF8F8\uF8CD\uF8F8\uF8FB\uF8ED\uF8DA\uF8F1\uF8F5\uF8DF\uF8E2\uF8D5\uF8FD", 1650299631),
                                    altNameElement);
                            }

                            if (altNameElement is null) lead.Name = SERT("", 556389056);
                        }

                        step = 11;
                        // Leads are matched by Url against data already collected. A repeat is
                        // logged and dropped, and nothing is added.
                        var duplicate = Result.Datas.Where(x => x.Url == lead.Url).FirstOrDefault();
                        if (duplicate is not null)
                        {
                            AddLog(string.Format(SERT(
                                    "", 1953754049),
                                step,
                                lead.Url,
                                CT.Current.DuplicateData),
                                SERT("뛵뛒뛚뛓", 1539487420),
                                true);
                            Session.Targets.RemoveAll(x => x.Url == lead.Url);
                        }
                        else
                        {
                            // The prefix is cut out of the configured phone format, and below it
                            // is replaced once in the scraped number.
                            var phonePrefix = StringHelper.GetBetween(Session.Cfg.PhoneFormat, SERT("槰", 902785499), SERT("㘧", 1216034318));
                            step = 12;
                            // 电话
                            var phoneElement = await Driver.FindElementSafe(SERT("ꞴꞵꟃꞝꞟꞡꞤꞟꞽꞼꞚ\uA7DBꞼꞸꞹꞾꟊꞜꟆꞼꞹꞽ\uA7BEꞜꟊꞸꞵꞚꞢꞰꞜ", 374955041),
                                true);
                            if (phoneElement is not null)
                            {
                                var phone = await phoneElement.EvaluateFunctionAsync<string>(SERT(
                                    "﹊﹅﹎﹇﹅﹊﹀﹉﹀﹀﹊﹄﹀﹍﹏\uFE13﹎﹅﹚﹌\uFE02\uFE15\uFE06▼◍◝◵◙◳◩◆◙◎●◖◇◔◨⌢⍅⍑⍕◾◺◻Ⅷⅸ◻◚◰◘◒◷◞◐◰◡◈&õŒ", 1832645466),
                                    phoneElement
                                );
                                if (!string.IsNullOrEmpty(phone))
                                {
                                    phone = phone.ReplaceByEmpty(SERT("ꈞ", 795058739), SERT("찊", 1746258977), SERT("胬", 121471180),
                                        SERT("遆", 578719854), SERT("\u2EFB", 779431634), SERT("깧", 185118281));
                                    // Regex.Escape makes the prefix match literally. The ?? guards
                                    // against a null prefix, but an empty pattern matches at
                                    // position 0, so Replace with count 1 then inserts the
                                    // replacement at the front of the number.
                                    var regex = new Regex(Regex.Escape(phonePrefix ?? ""));
                                    if (!string.IsNullOrEmpty(phone)) lead.Phone = regex.Replace(phone, SERT("菵", 1943634885), 1);
                                }
                            }

                            // FormatPhone runs only when a number was found, so a lead without a
                            // phone element keeps an empty Phone.
                            if (!string.IsNullOrEmpty(lead.Phone)) lead.Phone = StringHelper.FormatPhone(lead.Phone, Session.Cfg.PhoneFormat, Session.Cfg.FilterPhoneInitial);

                            step = 13;
                            var mapElement = await Driver.FindElementSafe(SERT(
                                "דםהסיסדԵשáæås", 439741815),
                                true);
                            if (mapElement is not null)
                            {
                                var location = await mapElement.EvaluateFunctionAsync<string>(SERT(
                                    "ע0123456ðþý/%4n7݅ܦܵܚܒܘܘ܅܆ܘܕܕܑ܆܀܋ܖܘ ", 158322024),
                                    mapElement
                                );
                                // Latitude and Longitude are cut out of the element text between
                                // markers, and the full text is kept in Location.
                                lead.Latitude = StringHelper.GetBetween(location, SERT("诳诿诮证", 608799646), SERT("Ǐ", 19726736))
                                    .Trim();
                                lead.Longitude = StringHelper.GetBetween(location, SERT("禯", 1920367088), SERT("\uE5A6\uE5E2\uE5F8\uE5EF", 989128072)).Trim();
                                lead.Location = location;
                            }

                            step = 19;
                            // The order matters: the target is removed and the lead added before
                            // SaveSession, so the saved session and results agree. SetAccountCount
                            // is resolved at runtime through dynamic, so a missing method throws
                            // and is caught below.
                            Session.Targets.RemoveAll(x => x.Url == lead.Url);
                            Result.AddData(lead);
                            Session.LastUpdate = DateTime.Now;
                            SaveSession(false);
                            ((dynamic)FrmMenu).SetAccountCount(Account, Result.Datas.Count.ToString());

                            // 调试
                            step = 21;
                            if (Session.IsDebug) AddLog(JsonConvert.SerializeObject(lead), SERT("⟷⟋⟞⟞⟇⟏⟃⟏⟋", 251067262), true);

                            // This check comes after the save, so stopping here never loses a lead
                            // that was already read.
                            if (!Session.IsProcessing) return;
                        }
                    }
                }

                step = 20;
                // The progress bar advances for every target, including dropped ones, so it
                // reaches Maximum at the end of the loop.
                Invoke(new Action(() => Progres.Value += 1));

                step = 22;
                // A random pause in seconds between the configured minimum and maximum follows
                // each target, including the last.
                var seconds = new RandomGenerator().RandomNumber(Session.Cfg.IntervalDetailMin, Session.Cfg.IntervalDetailMax);
                ShowWaiting(seconds);
                await Task.Delay(seconds * 1000);
            }

            step = 23;
            // Saving is disabled through the timer before the final SaveSession, so the recorded
            // end state is the last one written.
            StopProcess();
            timerSaveSetting.Enabled = false;
            Session.LastProcess = SERT("", 2099967639);
            Session.LastUpdate = DateTime.Now;
            SaveSession(false);
            step = 24;
            var timeout = 10000;
            var i = 0;
            // 10000 / 100 gives at most 100 checks 100 ms apart, about 10 seconds. The wait ends
            // early once no result has Progres below 2, and after the timeout the method carries
            // on regardless.
            while (i < timeout / 100)
            {
                var pending = Result.Datas.Count(x => x.Progres < 2);
                if (pending == 0) break;
                await Task.Delay(100);
                i += 1;
            }

            step = 25;
            // This navigates back to the last target URL, and lastUrl stays empty when there were
            // no targets.
            Browser.WebView.CoreWebView2.Navigate(lastUrl);
            var message = CT.Current.Completed.Replace(SERT("", 343593507), ToolName);
            AddLog(message, SERT("鱜鱻鱳鱺", 1193778197), true);
            ShowSuccessDialog(message, true);
        }
        catch (Exception ex)
        {
            // The log records the last step value and the exception message. Nothing is rethrown,
            // so the method simply ends after logging.
            AddLog(
                string.Format(SERT("⤹⤥⤊⤆⤉⤒⤈\u2907␓⤒⤖⤐⤐⤋\u2919⤋⤘⤇\u2909␑⤚␂⤱⤇⤒⤛⤐⤈\u2919\u2909", 574631195),
                    step,
                    ex.Message),
                SERT("⤴⤃⤃⤞⤃", 789719409),
                true);
        }
    }
}
