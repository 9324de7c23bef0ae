# SMTP side of the mail server (python3-aiosmtpd), started by run.sh on 127.0.0.1:10025: takes any
# mail and delivers it into the Maildir of each recipient under the folder given (.run/mail/<user>),
# where the IMAP server (dovecot, conf/dovecot.conf) reads it, as the mailboxes' owner (the uid given).
# Logins are taken as given. With a certificate and key given it offers STARTTLS, as the Gmail settings'
# sending (EnableSsl) needs: RSA key exchange, which Mono's SmtpClient and this OpenSSL both take.
import mailbox
import os
import ssl
import sys
import time

from aiosmtpd.controller import Controller
from aiosmtpd.smtp import AuthResult


class Deliver:
    def __init__(self, root):
        self.root = root

    async def handle_DATA(self, server, session, envelope):
        for rcpt in envelope.rcpt_tos:
            mailbox.Maildir(os.path.join(self.root, rcpt.lower()), create=True).add(envelope.original_content)
            print("delivered from %s to %s" % (envelope.mail_from, rcpt), flush=True)
        return "250 OK"


if __name__ == "__main__":
    root, port, uid = sys.argv[1], int(sys.argv[2]), int(sys.argv[3])
    tls = None
    if len(sys.argv) > 5:
        tls = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
        tls.minimum_version = ssl.TLSVersion.TLSv1
        tls.set_ciphers("AES128-SHA:AES256-SHA:@SECLEVEL=0")
        tls.load_cert_chain(sys.argv[4], sys.argv[5])
    if os.getuid() != uid:
        os.setgid(uid)
        os.setuid(uid)
    controller = Controller(Deliver(root), hostname="127.0.0.1", port=port, tls_context=tls, auth_require_tls=False,
                            authenticator=lambda *args: AuthResult(success=True))
    controller.start()
    while True:
        time.sleep(3600)
