namespace WCClient.Code.JSObjects
{
    public partial class JsMainDialogueObject
    {
        /// <summary>
        /// 邀请评分
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public void InviteScore(string number)
        {
            mainForm.InviteScore(number);
        }
    }
}
