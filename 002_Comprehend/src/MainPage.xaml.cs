/*
 * Runs Amazon Comprehend analyses from a UWP page, either on text typed into the page or as batch
 * jobs over S3 buckets, and sends a PNG image to a SageMaker endpoint. One set of credentials and
 * one region serve the Comprehend, S3 and SageMaker clients. The single-text analyses first call
 * DetectLangue, which leaves the language code in the shared strOut field; each analysis then
 * passes that code to its own request and may overwrite strOut with display text. Each batch
 * method starts a job with a random name and polls it once a second. When the job completes, it
 * passes the output URI to a reader that downloads output.tar.gz, un-gzips it and parses one JSON
 * object per line into a text box or grid. The constructor lists the buckets into both combo
 * boxes, and the batch buttons are enabled once an input and an output bucket are picked.
 */
using Amazon;
using Amazon.Comprehend;
using Amazon.Comprehend.Model;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.SageMakerRuntime;
using Amazon.SageMakerRuntime.Model;
using ICSharpCode.SharpZipLib.GZip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.Storage;


namespace Comprehend
{
    public sealed partial class MainPage : Page
    {

        /// <summary>
        /// Every client on the page is built with this region, so the buckets, jobs and SageMaker
        /// endpoint it reaches must all live in it.
        /// </summary>
        private static readonly RegionEndpoint AWSreg = RegionEndpoint.EUWest1;
        private static readonly string AWSAccessKey = "";
        private static readonly string AWSSecretKey = "";
        private static string dataAccessRoleARN = "arn:aws:iam:";
        private static AmazonS3Client s3Clt;
        /// <summary>
        /// These credentials are shared by the Comprehend client below, the S3 client made in
        /// ChargeComp and the SageMaker client made in PredictImage.
        /// </summary>
        private static readonly BasicAWSCredentials AWSCred = new BasicAWSCredentials(AWSAccessKey, AWSSecretKey);
        /// <summary>
        /// This client is created once with the page and reused for every synchronous call and
        /// every batch job.
        /// </summary>
        private AmazonComprehendClient comprehendClient = new AmazonComprehendClient(AWSCred,AWSreg);

        /// <summary>
        /// This field passes results between methods. DetectLangue writes the language code here,
        /// and the Detect* methods read it as their LanguageCode before some replace it with
        /// display text. Each call therefore depends on DetectLangue having run first in the same
        /// chain.
        /// </summary>
        private string strOut = "";

        /// <summary>
        /// These fields keep the last response of each single-text analysis, overwritten on each
        /// call.
        /// </summary>
        private DetectDominantLanguageResponse languageResponse;
        private DetectSentimentResponse sentimentResponse;
        private DetectEntitiesResponse entitiesResponse;
        private DetectKeyPhrasesResponse phrasesResponse;
        private DetectSyntaxResponse syntaxResponse;

        /// <summary>
        /// This holds the entities from the last DetectEntite call, bound to grdData.
        /// </summary>
        List<Entity> list;
        /// <summary>
        /// This holds the tokens from the last DetectSyntaxe call. It is bound to the same grdData,
        /// so entities and tokens replace each other in that grid.
        /// </summary>
        List<SyntaxToken> listTokens;

        /// <summary>
        /// ChargeComp must run after InitializeComponent, because it adds items to the combo boxes
        /// that InitializeComponent creates.
        /// </summary>
        public MainPage()
        {
            this.InitializeComponent();

            ChargeComp();
        }

        /// <summary>
        /// Fills both bucket combo boxes from the account's bucket list. The method is async void,
        /// so the constructor does not wait for it. The s3Clt assignment still runs before the
        /// first await, so the S3 client exists before any button handler can use it.
        /// </summary>
        private async void ChargeComp()
        {
            s3Clt = new AmazonS3Client(AWSCred, AWSreg);
            ListBucketsResponse response;
            try
            {
                // If listing fails, for example because of bad credentials or a network error, the
                // message is shown and both combo boxes stay empty. The batch buttons then cannot
                // be enabled.
                response = await s3Clt.ListBucketsAsync();
            }
            catch (Exception ex)
            {
                var messageDialog = new MessageDialog(ex.Message);
                await messageDialog.ShowAsync();
                return;
            }

            // The same bucket names go into both boxes, so the same bucket can be chosen for input
            // and output.
            foreach (S3Bucket bucket in response.Buckets)
            {
                cboCompIn.Items.Add(bucket.BucketName);
                cboCompOut.Items.Add(bucket.BucketName);
            }
        }

        private async void BtnCompLangue_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await DetectLangue(txtInput.Text);
                // Once DetectLangue has finished, strOut holds the chosen language code, for
                // example "fr".
                txtInputLangue.Text = "Langue du texte = " + strOut;
            }
            catch (Exception ex)
            {
                var messageDialog = new MessageDialog(ex.Message);
                await messageDialog.ShowAsync();
            }
        }

        /// <summary>
        /// Picks the dominant language from the response and stores its code in strOut. Nothing is
        /// returned, so callers must read strOut right after awaiting.
        /// </summary>
        private async Task DetectLangue(string strIn)
        {
            DetectDominantLanguageRequest requestLangue = new DetectDominantLanguageRequest
            {
                Text = strIn
            };
            languageResponse = await comprehendClient.DetectDominantLanguageAsync(requestLangue);

            // Starting from the first entry's score lets the >= test accept that entry. With an
            // empty Languages list, indexing throws here, and the calling handler shows the
            // message.
            float baseScore = languageResponse.Languages[0].Score;
            foreach (var language in languageResponse.Languages)
            {
                // Because of >=, a tie goes to the later entry. For example, with [en 0.6, fr 0.6]
                // the loop first keeps en, then fr replaces it.
                if (language.Score >= baseScore)
                {
                    strOut = language.LanguageCode;
                    baseScore = language.Score;
                }
            }
        }

        private async void DetectCompLangue(String strCompIn, String strCompOut)
        {
            Random random = new Random();
            // The job name joins two random numbers with no separator. For example, 12345 and 678
            // give "Job12345678". Names can therefore vary in length.
            string strJobName = "Job" + random.Next(0, 999999999) + random.Next(0, 999999999);

            StartDominantLanguageDetectionJobRequest startDominantLanguageDetectionJobRequest = new StartDominantLanguageDetectionJobRequest
            {
                InputDataConfig = new InputDataConfig
                {
                    InputFormat = InputFormat.ONE_DOC_PER_FILE,
                    S3Uri = "s3://" + strCompIn
                },
                OutputDataConfig = new OutputDataConfig
                {
                    S3Uri = "s3://" + strCompOut
                },
                JobName = strJobName,
                DataAccessRoleArn = dataAccessRoleARN
            };
            // The returned JobId is the only link to the job and is used for every status request
            // below.
            StartDominantLanguageDetectionJobResponse response = await comprehendClient.StartDominantLanguageDetectionJobAsync(startDominantLanguageDetectionJobRequest);

            // This one request object is reused for every poll, because only the job id is needed.
            DescribeDominantLanguageDetectionJobRequest describeDominantLanguageDetectionJobRequest = new DescribeDominantLanguageDetectionJobRequest
            {
                JobId = response.JobId
            };

            // This placeholder is replaced by the first poll inside the loop before its status is
            // read.
            DescribeDominantLanguageDetectionJobResponse responseDescribe = new DescribeDominantLanguageDetectionJobResponse
            {
                DominantLanguageDetectionJobProperties = new DominantLanguageDetectionJobProperties
                {
                    JobName = strJobName,
                    DataAccessRoleArn = dataAccessRoleARN
                }
            };

            do
            {
                // Advances the progress bar by 10 on each poll. On reaching 100 it wraps to 10, so
                // the bar cycles 10, 20 … 90, 10 and only shows that polling is active.
                proCompJob.Value += 10;
                if (proCompJob.Value == 100)
                    proCompJob.Value = 10;
                // The wait comes before the request, so even the first status check is one second
                // after the start.
                await Task.Delay(1000);
                responseDescribe = await comprehendClient.DescribeDominantLanguageDetectionJobAsync(describeDominantLanguageDetectionJobRequest);
                // The job status is shown as text. The loop continues only while it is SUBMITTED
                // or IN_PROGRESS, so any other status ends it.
                txtCompLangue.Text = responseDescribe.DominantLanguageDetectionJobProperties.JobStatus;
            } while (responseDescribe.DominantLanguageDetectionJobProperties.JobStatus == JobStatus.IN_PROGRESS || responseDescribe.DominantLanguageDetectionJobProperties.JobStatus == JobStatus.SUBMITTED);
            // The bar is reset so that the next job starts cycling again from 10.
            proCompJob.Value = 0;

            // The reader receives the output URI from the finished job's properties, not the
            // output bucket that was picked. A job that failed or was stopped has no output, and its
            // status stays shown.
            if (responseDescribe.DominantLanguageDetectionJobProperties.JobStatus == JobStatus.COMPLETED)
                LireLangueOutput(responseDescribe.DominantLanguageDetectionJobProperties.OutputDataConfig.S3Uri);

        }
        /// <summary>
        /// Downloads and reads a dominant-language result. The code and score with the highest
        /// score across all documents is shown. Like the other Lire* readers, this is async void,
        /// so the caller continues without waiting for it.
        /// </summary>
        private async void LireLangueOutput(string strS3Uri)
        {
            strS3Uri = strS3Uri.Remove(strS3Uri.LastIndexOf("/"));
            strS3Uri = strS3Uri.Substring(5);
            GetObjectRequest request = new GetObjectRequest
            {
                BucketName = strS3Uri,
                Key = "output.tar.gz"
            };

            GetObjectResponse response = await s3Clt.GetObjectAsync(request);
            // GZipInputStream only removes the gzip layer. The tar archive inside stays intact, so
            // header bytes come before the first JSON line.
            Stream responseStream = new GZipInputStream(response.ResponseStream);
            StreamReader reader = new StreamReader(responseStream);
            string text = reader.ReadToEnd();
            reader.Dispose();
            // Cutting at the first "{" drops the tar header. If no "{" exists, IndexOf returns -1
            // and Substring throws.
            text = text.Substring(text.IndexOf("{"));
            // Each document's result is a JSON line of its own, so every line that holds an object is parsed.
            var documents = from line in text.Split('\n') where line.StartsWith("{") select JObject.Parse(line);
            // This flattens every document's Languages array into (code, score) pairs, so
            // documents are not told apart in the result.
            var langues = from document in documents from l in document["Languages"] select new { LanguageCode = (string)l["LanguageCode"], Score = (float)l["Score"] };

            // Because the maximum starts at 0 and the test is >, the first pair with the highest
            // score wins a tie. If no pair has a positive score, an empty string is shown.
            float scoreMax = 0;
            string langueValue = "";
            foreach (var l in langues)
            {
                if (l.Score > scoreMax)
                {
                    scoreMax = l.Score;
                    langueValue = l.LanguageCode;
                }
            }

            txtCompLangue.Text = langueValue;
        }

        /// <summary>
        /// Passes the selected bucket names. The six batch buttons are enabled only after a choice
        /// in the output box, which itself is enabled only after a choice in the input box.
        /// </summary>
        private void BtnCompLangue1_Click(object sender, RoutedEventArgs e)
        {
            DetectCompLangue(cboCompIn.SelectedValue.ToString(), cboCompOut.SelectedValue.ToString());
        }

        private async void BtnSentiment_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await DetectSentiment(txtInput.Text);
                // DetectSentiment has replaced the language code in strOut with the sentiment
                // text.
                txtInputLangue.Text = "Sentiment dominant du texte : " + strOut;
            }
            catch (Exception ex)
            {
                var messageDialog = new MessageDialog(ex.Message);
                await messageDialog.ShowAsync();
            }
        }

        /// <summary>
        /// Detects the language first, because the sentiment request needs a language code. Its
        /// result, for example "POSITIVE à 87%", is then left in strOut.
        /// </summary>
        private async Task DetectSentiment(string strIn)
        {
            // This call must stay first, because the request below reads the language code from
            // strOut.
            await DetectLangue(strIn);

            DetectSentimentRequest requestSentiment = new DetectSentimentRequest
            {
                Text = strIn,
                LanguageCode = strOut
            };
            sentimentResponse = await comprehendClient.DetectSentimentAsync(requestSentiment);
            // The sentiment's string form is used both as the switch key and as the start of the
            // display text.
            strOut = sentimentResponse.Sentiment.ToString();

            // Only the score that matches the dominant sentiment is appended. A value outside the
            // four cases leaves just the label.
            switch (strOut)
            {
                case "POSITIVE":
                    // Casting to int truncates: a Positive score of 0.987 gives 98.7, shown as
                    // "POSITIVE à 98%".
                    strOut += String.Format(" à {0}%", (int)( sentimentResponse.SentimentScore.Positive * 100));
                    break;
                case "NEGATIVE":
                    strOut += String.Format(" à {0}%", (int)( sentimentResponse.SentimentScore.Negative * 100));
                    break;
                case "NEUTRAL":
                    strOut += String.Format(" à {0}%", (int)( sentimentResponse.SentimentScore.Neutral * 100));
                    break;
                case "MIXED":
                    strOut += String.Format(" à {0}%", (int)( sentimentResponse.SentimentScore.Mixed * 100));
                    break;
            }
        }

        private void BtnCompSent_Click(object sender, RoutedEventArgs e)
        {
            DetectCompSent(cboCompIn.SelectedValue.ToString(), cboCompOut.SelectedValue.ToString());
        }

        /// <summary>
        /// Runs a sentiment job in the same way as the language job. The language is fixed to "en"
        /// here rather than detected, so every input document is analysed as English.
        /// </summary>
        private async void DetectCompSent(string strCompIn, string strCompOut)
        {
            Random random = new Random();
            string strJobName = "Job" + random.Next(0, 999999999) + random.Next(0, 999999999);

            StartSentimentDetectionJobRequest startSentimentDetectionJobRequest = new StartSentimentDetectionJobRequest
            {
                InputDataConfig = new InputDataConfig
                {
                    InputFormat = InputFormat.ONE_DOC_PER_FILE,
                    S3Uri = "s3://" + strCompIn
                },
                OutputDataConfig = new OutputDataConfig
                {
                    S3Uri = "s3://" + strCompOut
                },
                JobName = strJobName,
                DataAccessRoleArn = dataAccessRoleARN,
                LanguageCode = "en"
            };
            StartSentimentDetectionJobResponse response = await comprehendClient.StartSentimentDetectionJobAsync(startSentimentDetectionJobRequest);

            DescribeSentimentDetectionJobRequest describeSentimentDetectionJobRequest = new DescribeSentimentDetectionJobRequest
            {
                JobId = response.JobId
            };

            DescribeSentimentDetectionJobResponse responseDescribe = new DescribeSentimentDetectionJobResponse
            {
                SentimentDetectionJobProperties = new SentimentDetectionJobProperties
                {
                    JobName = strJobName,
                    DataAccessRoleArn = dataAccessRoleARN
                }
            };

            do
            {
                proCompJob.Value += 10;
                if (proCompJob.Value == 100)
                    proCompJob.Value = 10;
                await Task.Delay(1000);
                // This uses the same polling cycle as the language job: a one-second wait, then a
                // describe call by JobId, with the status shown in txtCompLangue.
                responseDescribe = await comprehendClient.DescribeSentimentDetectionJobAsync(describeSentimentDetectionJobRequest);
                txtCompLangue.Text = responseDescribe.SentimentDetectionJobProperties.JobStatus;
            } while (responseDescribe.SentimentDetectionJobProperties.JobStatus == JobStatus.IN_PROGRESS || responseDescribe.SentimentDetectionJobProperties.JobStatus == JobStatus.SUBMITTED);
            proCompJob.Value = 0;

            // The reader runs only after completion, and it gets the URI that Comprehend reports
            // for the output file.
            if (responseDescribe.SentimentDetectionJobProperties.JobStatus == JobStatus.COMPLETED)
                LireSentOutput(responseDescribe.SentimentDetectionJobProperties.OutputDataConfig.S3Uri);

        }

        /// <summary>
        /// Reads a sentiment job result with the same bucket-name extraction and tar-header
        /// skipping as LireLangueOutput.
        /// </summary>
        private async void LireSentOutput(string strS3Uri)
        {
            strS3Uri = strS3Uri.Remove(strS3Uri.LastIndexOf("/"));
            strS3Uri = strS3Uri.Substring(5);
            GetObjectRequest request = new GetObjectRequest
            {
                BucketName = strS3Uri,
                Key = "output.tar.gz"
            };

            GetObjectResponse response = await s3Clt.GetObjectAsync(request);
            Stream responseStream = new GZipInputStream(response.ResponseStream);
            StreamReader reader = new StreamReader(responseStream);
            string text = reader.ReadToEnd();
            reader.Dispose();
            text = text.Substring(text.IndexOf("{"));
            var documents = from line in text.Split('\n') where line.StartsWith("{") select JObject.Parse(line);
            // One Sentiment label is shown per document, in file order, for example "POSITIVE,
            // NEUTRAL".
            txtCompLangue.Text = string.Join(", ", from document in documents select document["Sentiment"].ToString());
        }

        private async void BtnEntites_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await DetectEntite(txtInput.Text);
                // strOut still holds the language code here, because DetectEntite does not
                // overwrite it.
                txtInputLangue.Text = "Langue du texte : " + strOut;
            }
            catch (Exception ex)
            {
                var messageDialog = new MessageDialog(ex.Message);
                await messageDialog.ShowAsync();
            }
        }

        /// <summary>
        /// Detects entities in the language found by DetectLangue and binds them to grdData. This
        /// replaces any syntax tokens shown there before.
        /// </summary>
        private async Task DetectEntite(string strIn)
        {
            await DetectLangue(strIn);
            DetectEntitiesRequest detectEntitiesRequest = new DetectEntitiesRequest
            {
                Text = strIn,
                LanguageCode = strOut
            };

            entitiesResponse = await comprehendClient.DetectEntitiesAsync(detectEntitiesRequest);

            // Keeping the list in a field holds the grid's item source after the method ends.
            list = entitiesResponse.Entities;
            grdData.ItemsSource = list;
        }

        private async void btnPhrase_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await DetectPhrase(txtInput.Text);
                // This shows either the best key phrase or, if none scored above 0, the language
                // code left in strOut.
                txtInputLangue.Text = strOut;
            }
            catch (Exception ex)
            {
                var messageDialog = new MessageDialog(ex.Message);
                await messageDialog.ShowAsync();
            }
        }

        /// <summary>
        /// Stores the highest-scoring key phrase in strOut as "Phrase clé : text - score%". For
        /// example, a score of 0.95 gives "… - 95%".
        /// </summary>
        private async Task DetectPhrase(string strIn)
        {
            await DetectLangue(strIn);
            DetectKeyPhrasesRequest detectKeyPhrasesRequest = new DetectKeyPhrasesRequest
            {
                Text = strIn,
                LanguageCode = strOut
            };

            phrasesResponse = await comprehendClient.DetectKeyPhrasesAsync(detectKeyPhrasesRequest);
            // The maximum starts at 0 and the test is strict, so the first of two tied phrases
            // wins. If no phrase scores above 0, strOut keeps the language code.
            float baseScore = 0;
            foreach (var keyPhrase in phrasesResponse.KeyPhrases)
            {
                if (keyPhrase.Score > baseScore)
                {
                    strOut = "Phrase clé : " + keyPhrase.Text + " - " + (keyPhrase.Score*100) + "%";
                    baseScore = keyPhrase.Score;
                }
            }
        }

        private async void BtnSyntaxe_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                await DetectSyntaxe(txtInput.Text);
                // As with entities, strOut is still the language code, because DetectSyntaxe does
                // not overwrite it.
                txtInputLangue.Text = "Langue du texte : " + strOut;
            }
            catch (Exception ex)
            {
                var messageDialog = new MessageDialog(ex.Message);
                await messageDialog.ShowAsync();
            }

        }

        /// <summary>
        /// Detects the language, then gets part-of-speech tokens for the text and shows them in
        /// grdData in place of any entities.
        /// </summary>
        private async Task DetectSyntaxe(string strIn)
        {
            await DetectLangue(strIn);

            DetectSyntaxRequest detectSyntaxRequest = new DetectSyntaxRequest
            {
                Text = strIn,
                LanguageCode = strOut
            };

            syntaxResponse = await comprehendClient.DetectSyntaxAsync(detectSyntaxRequest);

            listTokens = syntaxResponse.SyntaxTokens;
            grdData.ItemsSource = listTokens;
        }

        private void BtnCompEntites_Click(object sender, RoutedEventArgs e)
        {
            DetectCompEntites(cboCompIn.SelectedValue.ToString(), cboCompOut.SelectedValue.ToString());
        }

        /// <summary>
        /// Runs an entity job with the language fixed to "fr". It polls the same way as the other
        /// jobs, and the results go to grdCompData.
        /// </summary>
        private async void DetectCompEntites(string strCompIn, string strCompOut)
        {
            Random random = new Random();
            string strJobName = "Job" + random.Next(0, 999999999) + random.Next(0, 999999999);
            StartEntitiesDetectionJobRequest startEntitiesDetectionJobRequest = new StartEntitiesDetectionJobRequest
            {
                InputDataConfig = new InputDataConfig
                {
                    InputFormat = InputFormat.ONE_DOC_PER_FILE,
                    S3Uri = "s3://" + strCompIn
                },
                OutputDataConfig = new OutputDataConfig
                {
                    S3Uri = "s3://" + strCompOut
                },
                JobName = strJobName,
                DataAccessRoleArn = dataAccessRoleARN,
                LanguageCode = "fr"
            };


            // The job starts with the bucket paths from the combo boxes. The rest of the method
            // depends only on the JobId returned here.
            StartEntitiesDetectionJobResponse response = await comprehendClient.StartEntitiesDetectionJobAsync(startEntitiesDetectionJobRequest);

            DescribeEntitiesDetectionJobRequest describeEntitiesDetectionJobRequest = new DescribeEntitiesDetectionJobRequest
            {
                JobId = response.JobId
            };

            DescribeEntitiesDetectionJobResponse responseDescribe = new DescribeEntitiesDetectionJobResponse
            {
                EntitiesDetectionJobProperties = new EntitiesDetectionJobProperties
                {
                    JobName = strJobName,
                    DataAccessRoleArn = dataAccessRoleARN
                }
            };

            do
            {
                proCompJob.Value += 10;
                if (proCompJob.Value == 100)
                    proCompJob.Value = 10;
                await Task.Delay(1000);
                responseDescribe = await comprehendClient.DescribeEntitiesDetectionJobAsync(describeEntitiesDetectionJobRequest);
                txtCompLangue.Text = responseDescribe.EntitiesDetectionJobProperties.JobStatus;
            } while (responseDescribe.EntitiesDetectionJobProperties.JobStatus == JobStatus.IN_PROGRESS || responseDescribe.EntitiesDetectionJobProperties.JobStatus == JobStatus.SUBMITTED);
            proCompJob.Value = 0;

            // Only a completed job is read. For any other final status, the loop has already left
            // that status in txtCompLangue.
            if (responseDescribe.EntitiesDetectionJobProperties.JobStatus == JobStatus.COMPLETED)
                LireEntitesOutput(responseDescribe.EntitiesDetectionJobProperties.OutputDataConfig.S3Uri);

        }

        /// <summary>
        /// Reads an entity job result and binds one row per entity, showing its type and text, to
        /// grdCompData.
        /// </summary>
        private async void LireEntitesOutput(string strS3Uri)
        {
            strS3Uri = strS3Uri.Remove(strS3Uri.LastIndexOf("/")); //Gets the S3 URI without the output.tar.gz
            strS3Uri = strS3Uri.Substring(5); //One method to get the bucket name from the uri : cut the uri until there is only de bucket name
            GetObjectRequest request = new GetObjectRequest
            {
                BucketName = strS3Uri,
                Key = "output.tar.gz"
            };

            GetObjectResponse response = await s3Clt.GetObjectAsync(request);
            Stream responseStream = new GZipInputStream(response.ResponseStream); //Unzip the output
            StreamReader reader = new StreamReader(responseStream);
            string text = reader.ReadToEnd(); //Convert it to a string and get the whole representation of the data                                  
            reader.Dispose();
            text = text.Substring(text.IndexOf("{")); //Get rid of data before "{" (List)
            var documents = from line in text.Split('\n') where line.StartsWith("{") select JObject.Parse(line); //Finally cast each document's line to an object easier to read with a library (https://www.newtonsoft.com/json/help/html/N_Newtonsoft_Json_Linq.htm)
            var entitesList = from document in documents from e in document["Entities"] select new { Name = e["Type"], Data = e["Text"] }; //Use of a Linq statement to appear the JSON file like desired https://support.microsoft.com/fr-fr/office/comment-utiliser-linq-to-xml-avec-si-chier-xml-88385e62-b11e-4c07-a9f0-dd619ccc2c98
            grdCompData.ItemsSource = entitesList;
        }

        private void BtnCompPhrases_Click(object sender, RoutedEventArgs e)
        {
            DetectCompPhrases(cboCompIn.SelectedValue.ToString(), cboCompOut.SelectedValue.ToString());
        }

        /// <summary>
        /// Runs a key-phrase job with the language fixed to "fr". Its reader fills the same grid as
        /// the entity reader.
        /// </summary>
        private async void DetectCompPhrases(string strCompIn, string strCompOut)
        {
            Random random = new Random();
            string strJobName = "Job" + random.Next(0, 999999999) + random.Next(0, 999999999);
            StartKeyPhrasesDetectionJobRequest startKeyPhrasesDetectionJobRequest = new StartKeyPhrasesDetectionJobRequest
            {
                InputDataConfig = new InputDataConfig
                {
                    InputFormat = InputFormat.ONE_DOC_PER_FILE,
                    S3Uri = "s3://" + strCompIn
                },
                OutputDataConfig = new OutputDataConfig
                {
                    S3Uri = "s3://" + strCompOut
                },
                JobName = strJobName,
                DataAccessRoleArn = dataAccessRoleARN,
                LanguageCode = "fr"
            };


            StartKeyPhrasesDetectionJobResponse response = await comprehendClient.StartKeyPhrasesDetectionJobAsync(startKeyPhrasesDetectionJobRequest);


            DescribeKeyPhrasesDetectionJobRequest describeKeyPhrasesDetectionJobRequest = new DescribeKeyPhrasesDetectionJobRequest
            {
                JobId = response.JobId
            };

            DescribeKeyPhrasesDetectionJobResponse responseDescribe = new DescribeKeyPhrasesDetectionJobResponse
            {
                KeyPhrasesDetectionJobProperties = new KeyPhrasesDetectionJobProperties
                {
                    JobName = strJobName,
                    DataAccessRoleArn = dataAccessRoleARN
                }
            };


            do
            {
                proCompJob.Value += 10;
                if (proCompJob.Value == 100)
                    proCompJob.Value = 10;
                await Task.Delay(1000);
                responseDescribe = await comprehendClient.DescribeKeyPhrasesDetectionJobAsync(describeKeyPhrasesDetectionJobRequest);
                txtCompLangue.Text = responseDescribe.KeyPhrasesDetectionJobProperties.JobStatus;
            } while (responseDescribe.KeyPhrasesDetectionJobProperties.JobStatus == JobStatus.IN_PROGRESS || responseDescribe.KeyPhrasesDetectionJobProperties.JobStatus == JobStatus.SUBMITTED);
            proCompJob.Value = 0;

            if (responseDescribe.KeyPhrasesDetectionJobProperties.JobStatus == JobStatus.COMPLETED)
                LirePhrasesOutput(responseDescribe.KeyPhrasesDetectionJobProperties.OutputDataConfig.S3Uri);
        }

        /// <summary>
        /// Reads a key-phrase job result. It uses the same download, un-gzip and line parsing as
        /// the other readers and binds one row per phrase.
        /// </summary>
        private async void LirePhrasesOutput(string strS3Uri)
        {
            strS3Uri = strS3Uri.Remove(strS3Uri.LastIndexOf("/"));
            strS3Uri = strS3Uri.Substring(5);
            GetObjectRequest request = new GetObjectRequest
            {
                BucketName = strS3Uri,
                Key = "output.tar.gz"
            };

            GetObjectResponse response = await s3Clt.GetObjectAsync(request);
            Stream responseStream = new GZipInputStream(response.ResponseStream);
            StreamReader reader = new StreamReader(responseStream);
            string text = reader.ReadToEnd();
            reader.Dispose();
            text = text.Substring(text.IndexOf("{"));
            var documents = from line in text.Split('\n') where line.StartsWith("{") select JObject.Parse(line);
            var phrasesList = from document in documents from e in document["KeyPhrases"] select new { Name = "", Data = e["Text"] }; //Empty String due to using the same GridView (same columns)
            grdCompData.ItemsSource = phrasesList;

        }

        private void BtnDetectCustomClass_Click(object sender, RoutedEventArgs e)
        {
            DetectCustomClass(cboCompIn.SelectedValue.ToString(), cboCompOut.SelectedValue.ToString());
        }

        /// <summary>
        /// Runs a document classification job with the classifier ARN given in the request. Its
        /// output is read line by line into txtCustomClassOut.
        /// </summary>
        private async void DetectCustomClass(string strCompIn, string strCompOut)
        {
            Random random = new Random();
            string strJobName = "Job" + random.Next(0, 999999999) + random.Next(0, 999999999);
            StartDocumentClassificationJobRequest startDocumentClassificationJobRequest = new StartDocumentClassificationJobRequest
            {
                InputDataConfig = new InputDataConfig
                {
                    InputFormat = InputFormat.ONE_DOC_PER_FILE,
                    S3Uri = "s3://" + strCompIn
                },
                OutputDataConfig = new OutputDataConfig
                {
                    S3Uri = "s3://" + strCompOut
                },
                JobName = strJobName,
                DataAccessRoleArn = dataAccessRoleARN,
                DocumentClassifierArn = "arn:aws:comprehend:"
            };

            // The classifier ARN in the request decides which trained model scores the documents.
            StartDocumentClassificationJobResponse response = await comprehendClient.StartDocumentClassificationJobAsync(startDocumentClassificationJobRequest);


            DescribeDocumentClassificationJobRequest describeDocumentClassificationJobRequest = new DescribeDocumentClassificationJobRequest
            {
                JobId = response.JobId
            };

            DescribeDocumentClassificationJobResponse responseDescribe = new DescribeDocumentClassificationJobResponse
            {
                DocumentClassificationJobProperties = new DocumentClassificationJobProperties
                {
                    JobName = strJobName,
                    DataAccessRoleArn = dataAccessRoleARN
                }
            };


            do
            {
                proCompJob.Value += 10;
                if (proCompJob.Value == 100)
                    proCompJob.Value = 10;
                await Task.Delay(1000);
                responseDescribe = await comprehendClient.DescribeDocumentClassificationJobAsync(describeDocumentClassificationJobRequest);
                txtCompLangue.Text = responseDescribe.DocumentClassificationJobProperties.JobStatus;
            } while (responseDescribe.DocumentClassificationJobProperties.JobStatus == JobStatus.IN_PROGRESS || responseDescribe.DocumentClassificationJobProperties.JobStatus == JobStatus.SUBMITTED);
            proCompJob.Value = 0;

            // As with the other jobs, a failed or stopped job has no output to read.
            if (responseDescribe.DocumentClassificationJobProperties.JobStatus == JobStatus.COMPLETED)
                LireClassOutput(responseDescribe.DocumentClassificationJobProperties.OutputDataConfig.S3Uri);
        }

        /// <summary>
        /// Reads the classification result one line at a time. For each line holding JSON, it
        /// appends "index - class - score%" to txtCustomClassOut.
        /// </summary>
        private async void LireClassOutput(string strS3Uri)
        {
            strS3Uri = strS3Uri.Remove(strS3Uri.LastIndexOf("/"));
            strS3Uri = strS3Uri.Substring(5);
            GetObjectRequest request = new GetObjectRequest
            {
                BucketName = strS3Uri,
                Key = "output.tar.gz"
            };

            GetObjectResponse response = await s3Clt.GetObjectAsync(request);
            Stream responseStream = new GZipInputStream(response.ResponseStream);
            StreamReader reader = new StreamReader(responseStream);

            // The first line still carries the tar header before its JSON, which is why the "{"
            // test and cut below are needed.
            string text = reader.ReadLine().TrimEnd();
            // i counts lines read, so it is the line number of each result, starting at 0.
            int i = 0;
            do
            {
                // Lines with no "{", such as tar padding, are skipped but still counted in i.
                if (text.IndexOf("{") >= 0)
                {
                    text = text.Substring(text.IndexOf("{"));
                    JObject classes = JObject.Parse(text);
                    var classList = from c in classes["Classes"] select new { Nom = c["Name"], Score = c["Score"] };
                    foreach (var c in classList)
                    {
                        txtCustomClassOut.Text += string.Format("\n{0} - {1} - {2}%", i, c.Nom, (float)c.Score * 100);
                    }
                }
                text = reader.ReadLine();
                i++;
            } while (!reader.EndOfStream);
            reader.Dispose();
        }

        private void BtnChoixImage_Click(object sender, RoutedEventArgs e)
        {
            PredictImage();
        }

        /// <summary>
        /// Lets the user pick a PNG and sends its bytes as a JSON body to the SageMaker endpoint.
        /// The raw response body is then shown as text.
        /// </summary>
        private async void PredictImage()
        {
            var openPicker = new Windows.Storage.Pickers.FileOpenPicker();
            openPicker.FileTypeFilter.Add(".png");
            var StorageFile = await openPicker.PickSingleFileAsync();

            // Cancelling the picker returns null, and then nothing is sent.
            if (StorageFile != null)
            {
                var stream = await StorageFile.OpenStreamForReadAsync();

                MemoryStream myMemoryStream = new MemoryStream();
                // The file is copied fully into memory so that the converter can take all its
                // bytes with ToArray.
                stream.CopyTo(myMemoryStream);
                stream.Dispose();

                // Through the converter below, the stream is written as a byte array.
                // Newtonsoft.Json writes that as a base64 string, so the body is one quoted JSON
                // string.
                string json = JsonConvert.SerializeObject(myMemoryStream, Newtonsoft.Json.Formatting.None, new MemoryStreamJsonConverter());
                myMemoryStream.Dispose();

                // The JSON text is encoded as UTF-8 and wrapped in a new stream, because
                // InvokeEndpointRequest takes its body as a stream.
                MemoryStream requestBody = new MemoryStream(Encoding.UTF8.GetBytes(json));

                // This client is created on each call with the page's shared credentials and
                // region.
                var sageMakerClient = new AmazonSageMakerRuntimeClient(AWSCred, AWSreg);

                var endpointRequest = new InvokeEndpointRequest
                {
                    EndpointName = "fraise5-xgboost-2023-06-21-09-55-37-941",
                    Body = requestBody,
                    ContentType = "application/json",
                    Accept = "application/json"
                };



                InvokeEndpointResponse response;
                // Displaying the prediction result
                try
                {
                    response = await sageMakerClient.InvokeEndpointAsync(endpointRequest);

                    // The body is not parsed: whatever JSON the endpoint returns appears as is.
                    txtSageMakerResponse.Text = new StreamReader(response.Body).ReadToEnd();

                }
                catch (Exception e)
                {
                    // The full exception, including its stack trace, is shown, not just the
                    // message.
                    var messageDialog = new MessageDialog(e.ToString());
                    await messageDialog.ShowAsync();
                }

            }
        }

        private void BtnEntitePerso_Click(object sender, RoutedEventArgs e)
        {
            DetectCustomEntite(cboCompIn.SelectedValue.ToString(), cboCompOut.SelectedValue.ToString());
        }

        /// <summary>
        /// Runs an entity job with the given recognizer ARN and the language fixed to "en".
        /// ONE_DOC_PER_LINE makes each line of an input file its own document.
        /// </summary>
        private async void DetectCustomEntite(string strCompIn, string strCompOut)
        {
            Random random = new Random();
            string strJobName = "Job" + random.Next(0, 999999999) + random.Next(0, 999999999);
            StartEntitiesDetectionJobRequest startEntitiesDetectionJobRequest = new StartEntitiesDetectionJobRequest
            {
                InputDataConfig = new InputDataConfig
                {
                    InputFormat = InputFormat.ONE_DOC_PER_LINE,
                    S3Uri = "s3://" + strCompIn
                },
                OutputDataConfig = new OutputDataConfig
                {
                    S3Uri = "s3://" + strCompOut
                },
                JobName = strJobName,
                DataAccessRoleArn = dataAccessRoleARN,
                LanguageCode = "en",
                EntityRecognizerArn = "arn:aws:comprehend:"

            };


            StartEntitiesDetectionJobResponse response = await comprehendClient.StartEntitiesDetectionJobAsync(startEntitiesDetectionJobRequest);

            DescribeEntitiesDetectionJobRequest describeEntitiesDetectionJobRequest = new DescribeEntitiesDetectionJobRequest
            {
                JobId = response.JobId
            };

            DescribeEntitiesDetectionJobResponse responseDescribe = new DescribeEntitiesDetectionJobResponse
            {
                EntitiesDetectionJobProperties = new EntitiesDetectionJobProperties
                {
                    JobName = strJobName,
                    DataAccessRoleArn = dataAccessRoleARN
                }
            };

            do
            {
                proCompJob.Value += 10;
                if (proCompJob.Value == 100)
                    proCompJob.Value = 10;
                await Task.Delay(1000);
                responseDescribe = await comprehendClient.DescribeEntitiesDetectionJobAsync(describeEntitiesDetectionJobRequest);
                txtCompLangue.Text = responseDescribe.EntitiesDetectionJobProperties.JobStatus;
            } while (responseDescribe.EntitiesDetectionJobProperties.JobStatus == JobStatus.IN_PROGRESS || responseDescribe.EntitiesDetectionJobProperties.JobStatus == JobStatus.SUBMITTED);
            proCompJob.Value = 0;

            // As with the other jobs, only a completed job is passed to its reader.
            if (responseDescribe.EntitiesDetectionJobProperties.JobStatus == JobStatus.COMPLETED)
                LireCustomEntitesOutput(responseDescribe.EntitiesDetectionJobProperties.OutputDataConfig.S3Uri);

        }

        /// <summary>
        /// Reads the custom entity result line by line. For each line holding JSON, it appends
        /// "index - text - score%" to the same txtCustomClassOut box used for classification.
        /// </summary>
        private async void LireCustomEntitesOutput(string strS3Uri)
        {
            strS3Uri = strS3Uri.Remove(strS3Uri.LastIndexOf("/"));
            strS3Uri = strS3Uri.Substring(5);
            GetObjectRequest request = new GetObjectRequest
            {
                BucketName = strS3Uri,
                Key = "output.tar.gz"
            };

            GetObjectResponse response = await s3Clt.GetObjectAsync(request);
            Stream responseStream = new GZipInputStream(response.ResponseStream); //Unzip the output
            StreamReader reader = new StreamReader(responseStream);

            // The first line carries the tar header, so the loop below cuts each line at its first
            // "{" before parsing.
            string text = reader.ReadLine().TrimEnd();
            int i = 0;
            do
            {
                if (text.IndexOf("{") >= 0)
                {
                    text = text.Substring(text.IndexOf("{"));
                    JObject entities = JObject.Parse(text); //Finally cast it to an object easier to read with a library (https://www.newtonsoft.com/json/help/html/N_Newtonsoft_Json_Linq.htm)
                    var entitesList = from e in entities["Entities"] select new { Nom = e["Text"], Score = e["Score"] }; //Use of a Linq statement to appear the JSON file like desired https://support.microsoft.com/fr-fr/office/comment-utiliser-linq-to-xml-avec-si-chier-xml-88385e62-b11e-4c07-a9f0-dd619ccc2c98
                    foreach (var ent in entitesList)
                    {
                        // Results are appended after any classification or earlier entity results
                        // already in the box.
                        txtCustomClassOut.Text += string.Format("\n{0} - {1} - {2}%", i, ent.Nom, (float)ent.Score * 100);
                    }
                }
                text = reader.ReadLine();
                i++;
            } while (!reader.EndOfStream);
            reader.Dispose();
        }

        /// <summary>
        /// Lets Newtonsoft.Json write a stream as the byte array of its contents and read a byte
        /// array back into a new stream.
        /// </summary>
        public class MemoryStreamJsonConverter : JsonConverter
        {
            /// <summary>
            /// Any Stream type is accepted here, but WriteJson below casts the value to
            /// MemoryStream.
            /// </summary>
            public override bool CanConvert(Type objectType)
            {
                return typeof(Stream).IsAssignableFrom(objectType);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var bytes = serializer.Deserialize<byte[]>(reader);
                // A JSON null becomes an empty stream rather than a null value.
                return bytes == null ? new MemoryStream() : new MemoryStream(bytes);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                // ToArray copies the whole buffer whatever the stream's position, so it does not
                // matter that the stream was not rewound after CopyTo.
                var bytes = ((MemoryStream)value).ToArray();
                serializer.Serialize(writer, bytes);
            }
        }

        /// <summary>
        /// Enables the six batch buttons when both selected bucket names are non-empty, and
        /// disables them otherwise.
        /// </summary>
        private void CboCompOut_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedValue must be non-null in both boxes. The output box only becomes usable
            // after an input bucket is chosen.
            if(cboCompIn.SelectedValue.ToString() != "" & cboCompOut.SelectedValue.ToString() != "")
            {
                btnCompLangue1.IsEnabled = true;
                btnCompSent.IsEnabled = true;
                btnCompEntites.IsEnabled = true;
                btnCompPhrases.IsEnabled = true;
                btnEntitePerso.IsEnabled = true;
                btnDetectCustomClass.IsEnabled = true;
            }
            else
            {
                btnCompLangue1.IsEnabled = false;
                btnCompSent.IsEnabled = false;
                btnCompEntites.IsEnabled = false;
                btnCompPhrases.IsEnabled = false;
                btnEntitePerso.IsEnabled = false;
                btnDetectCustomClass.IsEnabled = false;
            }
        }

        /// <summary>
        /// Only unlocks the output box. The batch buttons wait for an output choice, which runs
        /// CboCompOut_SelectionChanged.
        /// </summary>
        private void CboCompIn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            cboCompOut.IsEnabled = true;
        }
    }
}
